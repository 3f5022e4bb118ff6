/*
 * Represents the signed-in customer's account as a bindable object: identity and session values,
 * contact and address details, a user-type code, space and download figures, and an account
 * balance object. Setters store each value through the inherited SetProperty. Two of them,
 * CellPhoneNumber and UserType, also raise a second notification for a read-only property computed
 * from the same field when SetProperty returns true. The remaining read-only members derive logon
 * state and account category from CustomerID and the user-type code on every read, so they hold no
 * cached state.
 */
using TALRORO.Common;
using System;




namespace TALRORO.WindowsPhoneDataEntities.MOD
{
   /// <summary>
   /// The two constants below are the property names passed to NotifyPropertyChange for the
   /// computed properties, so they must stay equal to those property names.
   /// </summary>
   public class Customers : BindableBase,TALRORO.Common.ICustomers
    {
       /// <summary>
        /// CellPhoneNumberView
        /// </summary>
        const string StrCellPhoneNumberView = "CellPhoneNumberView";



        /// <summary>
        /// UserTypeFullDescription
        /// </summary>
        const string StrUserTypeFullDescription = "UserTypeFullDescription";
        /// <summary>
        /// user id
        /// </summary>
        public  long CustomerID
        {
            set
            {
                SetProperty<long>(ref this.customerID, value);
            }
            get { return this.customerID; }
        }
        /// <summary>
        /// CustomerID starts at 0, which IsLogon treats as not logged on.
        /// </summary>
        private long customerID = 0;
        /// <summary>
        /// session id 
        /// </summary>
        public  string SesID
        {
            set
            {
                SetProperty<string>(ref this.sesID, value);
            }
            get { return this.sesID; }
        }
        private string sesID;

        public string Username
        {
            set
            {
                SetProperty<string>(ref this.username, value);
            }
            get { return this.username; }
        }
        private string username;


        public string Password
        {
            set
            {
                SetProperty<string>(ref this.password, value);
            }
            get { return this.password; }
        }
        private string password;

        public string EmailAddress
        {
            set
            {
                SetProperty<string>(ref this.emailAddress, value);
            }
            get { return this.emailAddress; }
        }
        public string emailAddress;
      

        /// <summary>
        /// ParentID starts at 0 and is stored without any check against CustomerID.
        /// </summary>
        public long ParentID
        {
            set
            {
                SetProperty<long>(ref this.parentID, value);
            }
            get { return this.parentID; }
        }
        private long parentID = 0;
       

        public string FirstName
        {
            set
            {
                SetProperty<string>(ref this.firstName, value);
            }
            get { return this.firstName; }
        }
       public string firstName;

      
       

        public  string LastName
        {
            set
            {
                SetProperty<string>(ref this.lastName, value);
            }
            get { return this.lastName; }
        }
       public  string lastName;
        

        public string AddressLine1
        {
            set
            {
                SetProperty<string>(ref this.addressLine1, value);
            }
            get { return this.addressLine1; }
        }
        private string addressLine1;


        public string AddressLine2
        {
            set
            {
                SetProperty<string>(ref this.addressLine2, value);
            }
            get { return this.addressLine2; }
        }
        private string addressLine2;


        public string City
        {
            set
            {
                SetProperty<string>(ref this.city, value);
            }
            get { return this.city; }
        }
        private string city;


        public string StateID
        {
            set
            {
                SetProperty<string>(ref this.stateID, value);
            }
            get { return this.stateID; }
        }
        private string stateID;


        public string Zip
        {
            set
            {
                SetProperty<string>(ref this.zip, value);
            }
            get { return this.zip; }
        }
        private string zip;


        public string CountryID
        {
            set
            {
                SetProperty<string>(ref this.countryID, value);
            }
            get { return this.countryID; }
        }
        private string countryID;


        public string HomePhoneNumber
        {
            set
            {
                SetProperty<string>(ref this.homePhoneNumber, value);
            }
            get { return this.homePhoneNumber; }
        }
        private string homePhoneNumber;



        public string CellPhoneNumberView
        {
            get
            {
                // IsNullOrEmpty covers both an unset number and an empty one, and either gives the
                // placeholder; e.g. "" returns "none", while "12345" returns "12345".
                if (!string.IsNullOrEmpty(this.cellPhoneNumber))
                {
                    return this.cellPhoneNumber;
                }
                else
                {
                    return "none";
                }
            }
        }
        public string CellPhoneNumber
        {
            set
            {
                // SetProperty's bool result gates the extra notification, so CellPhoneNumberView
                // is announced again only when SetProperty returns true.
                if (SetProperty<string>(ref this.cellPhoneNumber, value))
                {
                    this.NotifyPropertyChange(StrCellPhoneNumberView);
                }
            }
            get
            {
                return this.cellPhoneNumber;
            }
        }
        private string cellPhoneNumber;


        public long Site
        {
            set
            {
                SetProperty<long>(ref this.site, value);
            }
            get { return this.site; }
        }
        private long site = 0;


        public string ReferalID
        {
            set
            {
                SetProperty<string>(ref this.referalID, value);
            }
            get { return this.referalID; }
        }
        private string referalID;


        /// <summary>
        /// AcctBalance holds a reference to an AccountBalance object. Replacing it goes through
        /// SetProperty, but changes made inside the existing object never pass through this setter.
        /// </summary>
        public AccountBalance AcctBalance
        {
            set
            {
                SetProperty<AccountBalance>(ref this.acctBalance, value);
            }
            get { return this.acctBalance; }
        }
        private AccountBalance acctBalance;


        /// <summary>
        /// 判断是否已经登录
        /// </summary>
        /// <returns></returns>
        public Boolean IsLogon()
        {
            // Logon is inferred solely from a positive CustomerID: the default 0 and any negative
            // id both give false, and SesID is not consulted.
            return this.CustomerID > 0;
        }


        /// <summary>
        /// P/F/T/G/H/I/J/K/L/V
        /// 1    P    Paid User
        /// 2    F    Free User
        /// 3    T    True User
        /// 4    H    True Group Member
        /// 5    I    Paid Group Member
        /// 6    Vendor Member
        /// 7    Group Member
        /// 8    Sub Group Administrator
        /// </summary>
        public string UserType
        {
            set
            {
				
					// As with CellPhoneNumber, UserTypeFullDescription is announced again only
					// when SetProperty returns true. No extra notification is raised for
					// IsPaidAccount, IsFreeAccount, IsFreeServiceAccount or IsGroupAdmin, which
					// also read this field.
					if (SetProperty<string>(ref this.userType, value))
					{
						this.NotifyPropertyChange(StrUserTypeFullDescription);
					}
            }
            get { return this.userType; }

        }
        private string userType;



        public string UserTypeFullDescription
        {
            get
            {
                // The result starts as Error so that any code not matched below, such as a
                // lowercase f or an unlisted letter, falls through to Error.
                string result = "Error";
                // Null or empty is tested first and yields an empty string, so the Equals calls
                // below never run on a null field. Each later test is an ordinal, case-sensitive
                // match; e.g. "P" fails the F test and yields Paid User.
                if (string.IsNullOrEmpty(this.userType))
                {
                    result = "";
                }
                else if (this.userType.Equals("F"))
                {
                    result = "Free User";
                }
                else if (this.UserType.Equals("P"))
                {
                    result = "Paid User";
                }
                else if (this.userType.Equals("T"))
                {
                    result = "True User";
                }
                else if (this.userType.Equals("G"))
                {
                    result = "Free Group Member";
                }
                else if (this.userType.Equals("H"))
                {
                    result = "True Group Member";
                }
                else if (this.userType.Equals("I"))
                {
                    result = "Paid Group Member";
                }
                else if (this.userType.Equals("J"))
                {
                    result = "Free Sub Group Administrator";
                }
                else if (this.userType.Equals("K"))
                {
                    result = "True Sub Group Administrator";
                }
                else if (this.userType.Equals("L"))
                {
                    result = "Paid Sub Group Administrator";
                }
                else if (this.userType.Equals("V"))
                {
                    result = "Vendor Member";
                }
                return result;
            }
        }

        public Boolean IsGroupAdmin
        {
            get
            {
                return (this.userType == "G") || (this.userType == "H") || (this.userType == "I");
            }
        }

        /// <summary>
        /// Whether a paid group member or a paid individual user.
        /// </summary>
        public Boolean IsPaidAccount
        {
            get
            {
                return this.userType == "P" || this.userType == "I";
            }
        }

        /// <summary>
        /// Whether a free group member or a free individual user.
        /// </summary>
        public Boolean IsFreeAccount
        {
            get
            {
                // Only F and G count as free here, so T, H and the other codes are neither free
                // nor paid by these two checks.
                return this.userType == "F" || this.userType == "G";
            }
        }

        /// <summary>
        /// IsFree Service Account
        /// </summary>
        public Boolean IsFreeServiceAccount
        {
            get
            {
                // This is defined as the negation of IsPaidAccount rather than as IsFreeAccount,
                // so it is true for every non-paid code, including T, H, null and unknown values.
                // For example, userType "T" gives IsFreeAccount false but IsFreeServiceAccount
                // true.
                return (!this.IsPaidAccount);
            }
        }






        public DateTime CreatedTime
        {
            set
            {
                SetProperty<DateTime>(ref this.createdTime, value);
            }
            get { return this.createdTime; }
        }
        /// <summary>
        /// new DateTime() equals DateTime.MinValue, the same value the field would have without an
        /// initializer.
        /// </summary>
        private DateTime createdTime = new DateTime();


        public Boolean IsAuthByAD
        {
            set
            {
                SetProperty<Boolean>(ref this.isAuthByAD, value);
            }
            get { return this.isAuthByAD; }
        }
        private bool isAuthByAD = false;

        public string SubGroupID
        {
            set
            {
                SetProperty<string>(ref this.subGroupID, value);
            }
            get { return this.subGroupID; }
        }
        private string subGroupID;


        /// <summary>
        /// TotalSpace and TotalDownload are stored as strings, with no numeric parsing here.
        /// </summary>
        public string TotalSpace
        {
            set
            {
                SetProperty<string>(ref this.totalSpace, value);
            }
            get { return this.totalSpace; }
        }
        private string totalSpace;


        public string TotalDownload
        {
            set
            {
                SetProperty<string>(ref this.totalDownload, value);
            }
            get { return this.totalDownload; }
        }
        private string totalDownload;


        /// <summary>
        /// IsGuestUser is a string, not a Boolean, so callers compare its text rather than test it
        /// directly.
        /// </summary>
        public string IsGuestUser
        {
            set
            {
                SetProperty<string>(ref this.isGuestUser, value);
            }
            get { return this.isGuestUser; }
        }
        private string isGuestUser;

    }



}
