/*
 * Combines a camera account's balance and licence counts with its capture settings in one bindable
 * object. Each setter notifies under its literal property name. Cash also raises FormatedCash.
 * Retention and ExpirationDate also raise RETURN_RETENTION and RETURN_EXPIRATIONDATE, which are
 * read-only mirrors of those values. PastDue is an auto-property and raises nothing. The backing
 * fields are declared at the end.
 */
namespace TALRORO.WindowsPhoneDataEntities.MOD
{
    public class AccountBalance4Camera : BindableBase
    {
        public string Name
        {
            get { return _name; }
            set
            {
                // The third argument is the notification name. It must be updated by hand if the
                // property is renamed.
                SetProperty(ref _name, value, "Name");
            }
        }
        

        public string Email
        {
            get { return _email; }
            set
            {
                SetProperty(ref _email, value, "Email");
            }
        }

        public string UserType
        {
            get { return _usertype; }
            set
            {
                SetProperty(ref _usertype, value, "UserType");
            }
        }


       

        public int LicenceSum
        {
            get { return _LicenceSum; }
            set
            {
                SetProperty(ref _LicenceSum, value, "LicenceSum");
            }
        }


        public int LicenceUsed
        {
            get { return _LicenceUsed; }
            set
            {
                SetProperty(ref _LicenceUsed, value, "LicenceUsed");
            }
        }


        /// <summary>
        /// Also raises FormatedCash, because that text is computed from _Cash and has no setter of
        /// its own.
        /// </summary>
        public double Cash
        {
            get { return _Cash; }
            set
            {
                if (SetProperty(ref _Cash, value, "Cash"))
                {
                    NotifyPropertyChange("FormatedCash");
                }
            }
        }


      


        #region refactoring cameravvm
        /// <summary>
        /// Being an auto-property, it raises no change notification, so bound views do not see
        /// later assignments.
        /// </summary>
        public bool PastDue { get; set; }
        /// <summary>
        /// Reads the field directly with "f2". For example, a Cash of 3 gives "$3.00".
        /// </summary>
        public string FormatedCash { get { return "$" + _Cash.ToString("f2"); } }

        /// <summary>
        /// Defaults to true, unlike the other flags, which start false.
        /// </summary>
        private bool isMotionDetection = true;

        public string Resolution
        {
            get { return resolution; }
            set { SetProperty(ref resolution, value, "Resolution"); }
        }

        public double Framerate
        {
            get { return framerate; }
            set { SetProperty(ref framerate, value, "Framerate"); }
        }

        public double Frequency
        {
            get { return frequency; }
            set { SetProperty(ref frequency, value, "Frequency"); }
        }

        public string Retention
        {
            get
            {
                return retention;
            }
            set
            {
                if (SetProperty(ref retention, value, "Retention"))
                {
                    NotifyPropertyChange("RETURN_RETENTION");
                }
            }
        }

        /// <summary>
        /// Returns the same field as Retention. It refreshes only because the Retention setter
        /// raises this name when the value changes.
        /// </summary>
        public string RETURN_RETENTION
        {
            get
            {
                return retention;
            }
        }

        public string ExpirationDate
        {
            get
            {
                return expirationDate;
            }
            set
            {
                if (SetProperty(ref expirationDate, value, "ExpirationDate"))
                {
                    NotifyPropertyChange("RETURN_EXPIRATIONDATE");
                }
            }
        }

        /// <summary>
        /// Reads through the ExpirationDate property. Its notification comes from that property's
        /// setter.
        /// </summary>
        public string RETURN_EXPIRATIONDATE
        {
            get
            {
                return this.ExpirationDate;
            }
        }

        public int VideoUploadFrequency
        {
            get { return this.videoUploadFrequency; }
            set { SetProperty(ref videoUploadFrequency, value, "VideoUploadFrequency"); }
        }

        /// <summary>
        /// Stored and raised as given. No range is checked here.
        /// </summary>
        public int VideoClipDuration
        {
            get { return this.videoClipDuration; }
            set { SetProperty(ref videoClipDuration, value, "VideoClipDuration"); }
        }

        public bool IsMotionDetection
        {
            get { return this.isMotionDetection; }
            set { SetProperty(ref isMotionDetection, value, "IsMotionDetection"); }
        }

        public bool IsFreePlan
        {
            get { return this.isFreePlan; }
            set { SetProperty(ref isFreePlan, value, "IsFreePlan"); }
        }

        /// <summary>
        /// An int, while UserType is a string. The two are set independently.
        /// </summary>
        public int UserTypeWithTrial
        {
            get { return this.userTypeWithTrial; }
            set { SetProperty(ref userTypeWithTrial, value, "UserTypeWithTrial"); }
        }
        #endregion

        #region inner private fields
        private string _name;
        private string _email;
        private string _usertype;
        private int _LicenceSum;
        private int _LicenceUsed;
        private double _Cash;

        private string resolution;
        private double framerate;
        private double frequency;
        private string retention;
        private string expirationDate;
        private int videoUploadFrequency;//camera_changeLog表Video_Frequency
        private int videoClipDuration;
        private bool isFreePlan;
        private int userTypeWithTrial; //用户类型，拥有试用及年限类型

        #endregion
    }
}
