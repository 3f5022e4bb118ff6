/*
 * Models one directory account for display and selection. The static GetADUserByRecord reads
 * attributes from a DirectoryEntry through GetProperty, which turns missing values and lookup
 * errors into empty strings, and copies them into bindable properties. Account state comes from
 * bit tests against the user account control flag constants. The expired-password bit is read from
 * a computed attribute after refreshing the entry's cache. Selection swaps Color and ForeColor.
 * Two write-only path setters and two flags feed BitmapImage getters, and each setter raises the
 * icon property that depends on it.
 */
using System;
using TALRORO.Common.Util;
using TALRORO.WindowsPhoneDataEntities.MOD;
using System.DirectoryServices;
using System.Windows.Media.Imaging;

namespace TALRORO.WindowsPhoneDataEntities.MOD
{
    public class ADUser:BindableBase
    {
        /// <summary>
        /// Notification names passed to SetProperty. strDescription also serves as the directory
        /// attribute key in GetADUserByRecord, and LDAP attribute names are matched
        /// case-insensitively.
        /// </summary>
        private const string strUserName = "UserName";
        private const string strFirstName = "FirstName";
        private const string strLastName = "LastName";
        private const string strEmail = "Email";
        private const string strDescription = "Description";
        private const string strGUID = "GUID";
        private const string strAccountDisabled = "AccountDisabled";
        private const string strPasswordExpired = "PasswordExpired";
        private const string strLoginCount = "LoginCount";
        private const string strCreated = "Created";
        private const string strModified = "Modified";
        private const string strIsTALROROUser = "IsTALROROUser";
        private const string strCustomerID = "CustomerID";
        private const string strUserIcon = "UserIcon";
        private const string strUserType = "UserType";
        private const string strSubGroupID = "SubGroupID";
        private const string strSubGroupName = "SubGroupName";

        /// <summary>
        /// Bit values of the directory's user account control flags. In this file only
        /// ACCOUNTDISABLE and PASSWORD_EXPIRED are tested.
        /// </summary>
        public static int SCRIPT = 0x0001;
        public static int ACCOUNTDISABLE = 0x0002;
        public static int HOMEDIR_REQUIRED = 0x0008;
        public static int LOCKOUT = 0x0010;
        public static int PASSWD_NOTREQD = 0x0020;
        public static int PASSWD_CANT_CHANGE = 0x0040;
        public static int ENCRYPTED_TEXT_PWD_ALLOWED = 0x0080;
        public static int TEMP_DUPLICATE_ACCOUNT = 0x0100;
        public static int NORMAL_ACCOUNT = 0x0200;
        public static int INTERDOMAIN_TRUST_ACCOUNT = 0x0800;
        public static int WORKSTATION_TRUST_ACCOUNT = 0x1000;
        public static int SERVER_TRUST_ACCOUNT = 0x2000;
        public static int DONT_EXPIRE_PASSWORD = 0x10000;
        public static int MNS_LOGON_ACCOUNT = 0x20000;
        public static int SMARTCARD_REQUIRED = 0x40000;
        public static int TRUSTED_FOR_DELEGATION = 0x80000;
        public static int NOT_DELEGATED = 0x100000;
        public static int USE_DES_KEY_ONLY = 0x200000;
        public static int DONT_REQ_PREAUTH = 0x400000;
        public static int PASSWORD_EXPIRED = 0x800000;
        public static int TRUSTED_TO_AUTH_FOR_DELEGATION = 0x1000000;

        private string username;        //UserName
        private string firstName;  //FirstName
        private string lastName;   //LastName
        private string email;     //Email
        private string description; //Description
        private string guid; //GUID
        private string usertype;//UserType
        private string subgroupID;//SubGroupID
        private string subGroupName;//SubGroupName
        #region account setting in ad
        private bool accountDisabled; //AccountDisabled
        private bool passwordExpired; //PasswordExpired
        private int loginCount; //LoginCount
        private DateTime created;//Created
        private DateTime modified;//Modified
        #endregion

        #region customer setting
        private long customerID; //CustomerID
        /// <summary>
        /// Selection state for the UI. It is not read from the directory and drives the Color and
        /// ForeColor pair.
        /// </summary>
        private bool isSelected;
        private bool isTALROROUser;
        /// <summary>
        /// Read only by UserIcon; there is no public getter.
        /// </summary>
        private string iconPath;//IconPath
        private bool isAuthByAD;
        private string authIconPath;
        #endregion

        

        #region Property ADAccount
        public string UserName
        {
            get
            {
                return this.username;
            }
            set
            {
                SetProperty<string>(ref this.username, value, strUserName);
            }
        }

        public string FirstName
        {
            get
            {
                return this.firstName;
            }
            set
            {
                SetProperty<string>(ref this.firstName, value, strFirstName);
            }
        }

        public string LastName
        {
            get
            {
                return this.lastName;
            }
            set
            {
                SetProperty<string>(ref this.lastName, value, strLastName);
            }
        }

        public string Email
        {
            get
            {
                return this.email;
            }
            set
            {
                SetProperty<string>(ref this.email, value, strEmail);
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                SetProperty<string>(ref this.description, value,strDescription);
            }

        }

        public string GUID
        {
            get
            {
                return this.guid;
            }
            set
            {
                SetProperty<string>(ref this.guid, value,strGUID);
            }
        }

        public string UserType
        {
            get
            {
                return this.usertype;
            }
            set
            {
                SetProperty<string>(ref this.usertype, value,strUserType);
            }

        }

        public string SubGroupID
        {
            get
            {
                return this.subgroupID;
            }
            set
            {
                SetProperty<string>(ref this.subgroupID, value,strSubGroupID);
            }
        }

        public string SubGroupName
        {
            get
            {
                return this.subGroupName;
            }
            set
            {
                SetProperty<string>(ref this.subGroupName, value,strSubGroupName);
            }
        }

        #endregion

        #region Property Account Setting
        public bool AccountDisabled
        {
            get
            {
                return this.accountDisabled;
            }
            set
            {
                SetProperty<bool>(ref this.accountDisabled, value,strAccountDisabled);
            }
        }
        public bool PasswordExpired
        {
            get
            {
                return this.passwordExpired;
            }
            set
            {
                SetProperty<bool>(ref this.passwordExpired, value,strPasswordExpired);
            }
        }
        public int LoginCount
        {
            get
            {
                return this.loginCount;
            }
            set
            {
                SetProperty<int>(ref this.loginCount, value,strLoginCount);
            }
        }
        public DateTime Created
        {
            get
            {
                return this.created;
            }
            set
            {
                SetProperty<DateTime>(ref this.created, value,strCreated);
            }
        }
        public DateTime Modified
        {
            get
            {
                return this.modified;
            }
            set
            {
                SetProperty<DateTime>(ref this.modified, value,strModified);
            }
        }

        #endregion

        #region Property Customer Setting

        public long CustomerID
        {
            get
            {
                return this.customerID;
            }
            set
            {
                SetProperty<long>(ref this.customerID, value,strCustomerID);
            }
        }

        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                // SetProperty is called without a name here, unlike the account properties above.
                SetProperty<bool>(ref this.isSelected, value);
                // Tests the stored field after the assignment, so the colours always follow the
                // current state. Both colours are reassigned on every set, even when the value did
                // not change.
                if (isSelected)
                {
                    this.Color = 0x0C70D3;
                    this.ForeColor = 0xFFFFFE;
                }
                else
                {
                    this.Color = 0xffffff;
                    this.ForeColor = 0x0C0B0B;
                }
            }
        }

        /// <summary>
        /// Starts with the unselected background, so a user that was never selected already shows
        /// the unselected colours.
        /// </summary>
        private int color = 0xffffff;
        public int Color
        {
            get { return this.color; }
            set { SetProperty<int>(ref this.color, value); }
        }

        /// <summary>
        /// Starts with the unselected foreground, matching the else branch of IsSelected.
        /// </summary>
        private int forecolor = 0x0C0B0B;
        public int ForeColor
        {
            get { return this.forecolor; }
            set { SetProperty<int>(ref this.forecolor, value); }
        }

        public bool IsTALROROUser
        {
            get
            {
                return this.isTALROROUser;
            }
            set
            {
                // UserIcon depends on this flag, so its name is raised too whenever the flag
                // actually changes.
                if (SetProperty<bool>(ref this.isTALROROUser, value,strIsTALROROUser))
                {
                    NotifyPropertyChange(strUserIcon);
                }
            }
        }

        /// <summary>
        /// This setter is write-only. The path is kept only for UserIcon, which is refreshed when
        /// the path changes.
        /// </summary>
        public string IconPath
        {
            set
            {
                if (SetProperty<string>(ref this.iconPath, value))
                {
                    NotifyPropertyChange(strUserIcon);
                }
            }
        }
        /// <summary>
        /// Builds a new BitmapImage on each read and treats the path as a relative URI. It returns
        /// an empty image when the user is not flagged, the path is null or empty, or construction
        /// throws; a throw is logged. For example, with IsTALROROUser false and a path set, the
        /// result is an empty image.
        /// </summary>
        public BitmapImage UserIcon
        {
            get
            {
                BitmapImage ico = new BitmapImage();
                if (this.isTALROROUser && !string.IsNullOrEmpty(this.iconPath))
                {
                    try
                    {
                        ico = new BitmapImage(new Uri(this.iconPath, UriKind.Relative));
                    }
                    catch(Exception ex)
                    {
                        LogUtil.LogError(ex);
                    }
                }
                return ico;
            }
        }

       

        /// <summary>
        /// Raised as the literal "AuthIcon" because no constant exists for it, so this string must
        /// match the property name below.
        /// </summary>
        public bool IsAuthByAD
        {
            get
            {
                return this.isAuthByAD;
            }
            set
            {
                if (SetProperty<bool>(ref this.isAuthByAD, value))
                {
                    NotifyPropertyChange("AuthIcon");
                }
            }
        }

        /// <summary>
        /// Write-only, like IconPath. Its only reader is AuthIcon.
        /// </summary>
        public string AuthIconPath
        {
            set
            {
                if (SetProperty<string>(ref this.authIconPath, value))
                {
                    NotifyPropertyChange("AuthIcon");
                }
            }
        }

        /// <summary>
        /// Works the same way as UserIcon but depends on IsAuthByAD and authIconPath. Reading it
        /// never throws, because errors are logged and an empty image is returned.
        /// </summary>
        public BitmapImage AuthIcon
        {
            get
            {
                BitmapImage ico = new BitmapImage();
                if (this.IsAuthByAD && !string.IsNullOrEmpty(this.authIconPath))
                {
                    try
                    {
                        ico = new BitmapImage(new Uri(this.authIconPath, UriKind.Relative));
                    }
                    catch (Exception ex)
                    {
                        LogUtil.LogError(ex);
                    }
                }
                return ico;
            }
        }
        #endregion

        /// <summary>
        /// Fills the properties in order inside one try. The first exception stops the rest,
        /// leaving later properties at their defaults, and is logged rather than rethrown. A partly
        /// filled user is still returned. For example, if the objectGUID read fails, GUID stays
        /// null while names and dates are kept.
        /// </summary>
        public static ADUser GetADUserByRecord(DirectoryEntry objUser)
        {
            ADUser aduser = new ADUser();
            try
            {
                // The account's logon name becomes UserName, givenName becomes FirstName and sn
                // becomes LastName. Absent attributes yield empty strings, not null.
                aduser.UserName = GetProperty(objUser, "sAMAccountName");

                aduser.FirstName = GetProperty(objUser, "givenName");

                aduser.LastName = GetProperty(objUser, "sn");

                aduser.Description = GetProperty(objUser, strDescription);

                //email userPrincipalName
                aduser.Email = GetProperty(objUser, "userPrincipalName");

                // The attribute text is converted by StringUtil.StrToDate. An empty string arrives
                // when the attribute is missing.
                aduser.Created = StringUtil.StrToDate(GetProperty(objUser, "whenCreated"));

                aduser.Modified = StringUtil.StrToDate(GetProperty(objUser, "whenChanged"));


                #region 设置其他状态

                // Parsing falls back to 0 when the value is empty or invalid, and with 0 every
                // flag test is false. For example, 514 is 0x200 plus 0x2, so ACCOUNTDISABLE
                // matches and AccountDisabled is true.
                int userAccountControl = StringUtil.StrToInt(GetProperty(objUser, "userAccountControl"), 0);
                //账户是否失效
                aduser.AccountDisabled = ((userAccountControl & ACCOUNTDISABLE) == ACCOUNTDISABLE);
                //密码是否过期
                // The expired bit is computed by the directory, not stored in userAccountControl.
                objUser.RefreshCache(new string[] { "msDS-User-Account-Control-Computed" });
                // Must be read after the cache refresh above, or the attribute would not be
                // present. A value with the 0x800000 bit set makes PasswordExpired true.
                int computedAccountControl = StringUtil.StrToInt(GetProperty(objUser, "msDS-User-Account-Control-Computed"), 0);
                aduser.PasswordExpired = ((computedAccountControl & PASSWORD_EXPIRED) == PASSWORD_EXPIRED);

                //登录次数
                aduser.LoginCount = StringUtil.StrToInt(GetProperty(objUser, "logonCount"), 0);

                #endregion

                // The attribute value is cast to a byte array and turned into a Guid. Its string
                // form goes into GUID.
                Guid guid = new Guid((byte[])objUser.Properties["objectGUID"].Value);
                aduser.GUID = guid.ToString(); 

            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex);
            }
            finally
            {
                // Runs even after a failure, so the log shows whatever state was reached,
                // including default values.
                LogUtil.LogInfo("UAC: aduser.AccountDisabled=" + aduser.AccountDisabled.ToString() +
                    "; aduser.PasswordExpired=" + aduser.PasswordExpired.ToString() + "; LogonCount=" + aduser.LoginCount.ToString() + "; email=" + aduser.Email);
            }
            return aduser;
        }

        /// <summary>
        /// Returns "" when the attribute value is null and string.Empty when the lookup throws.
        /// Callers therefore never receive null and can pass the result straight to the parsers.
        /// </summary>
        private static string GetProperty(DirectoryEntry objUser,string key)
        {
            try
            {
                return objUser.Properties[key].Value?.ToString()??"";
            }
            catch
            {
                return string.Empty;
            }
        }
       
    }
}
