/*
 * A flat bindable record of a camera account and its settings. Every value, including licence
 * counts, cash balance and the free-plan flag, is held as a string, so nothing is parsed,
 * formatted or checked here. Each setter notifies under its literal property name.
 */
namespace TALRORO.WindowsPhoneDataEntities.MOD
{
    public class CameraAccountCameraSettings : BindableBase
    {
        private string userName;

        public string UserName
        {
            get { return this.userName; }
            set { SetProperty(ref userName, value, "UserName"); }
        }

        private string email;

        public string Email
        {
            get { return this.email; }
            set { SetProperty (ref email , value ,"Email"); }
        }

        private string userType;

        public string UserType
        {
            get { return this.userType; }
            set { SetProperty(ref userType, value, "UserType"); }
        }

        /// <summary>
        /// The count is held as text. Callers must convert it before any arithmetic or comparison,
        /// and empty or non-numeric text is passed through as is.
        /// </summary>
        private string maximumCameraLicenses;

        public string MaximumCameraLicenses
        {
            get { return this.maximumCameraLicenses; }
            set { SetProperty(ref maximumCameraLicenses, value, "MaximumCameraLicenses"); }
        }

        private string usedCameraLicenses;

        public string UsedCameraLicenses
        {
            get { return this.usedCameraLicenses; }
            set { SetProperty(ref usedCameraLicenses, value, "UsedCameraLicenses"); }
        }

        private string resolution;

        public string Resolution
        {
            get { return this.resolution; }
            set { SetProperty(ref resolution, value, "Resolution"); }
        }

        private string frequency;

        public string Frequency
        {
            get { return this.frequency ; }
            set { SetProperty(ref frequency, value, "Frequency"); }
        }

        private string videoUploadFrequency;

        public string VideoUploadFrequency
        {
            get { return this.videoUploadFrequency; }
            set { SetProperty(ref videoUploadFrequency, value, "VideoUploadFrequency"); }
        }

        private string videoClipDuration;

        public string VideoClipDuration
        {
            get { return this.videoClipDuration; }
            set { SetProperty(ref videoClipDuration, value, "VideoClipDuration"); }
        }

        /// <summary>
        /// Stored as given text. Unlike AccountBalance's double, no "$" prefix or two-decimal
        /// formatting is added here.
        /// </summary>
        private string cashBalance;

        public string CashBalance
        {
            get { return this.cashBalance; }
            set { SetProperty(ref cashBalance, value, "CashBalance"); }
        }

        /// <summary>
        /// Has no mirror property, unlike AccountBalance4Camera, which also raises
        /// RETURN_RETENTION.
        /// </summary>
        private string retention;

        public string Retention
        {
            get { return this.retention; }
            set { SetProperty(ref retention, value, "Retention"); }
        }

        private string expirationDate;

        public string ExpirationDate
        {
            get { return this.expirationDate; }
            set { SetProperty(ref expirationDate, value, "ExpirationDate"); }
        }

        /// <summary>
        /// The flag is a string, so "true", "True" or "" all pass through unchanged. Interpretation
        /// is left to the consumer.
        /// </summary>
        private string isFreePlan;

        public string IsFreePlan
        {
           get { return this.isFreePlan; }
            set { SetProperty(ref isFreePlan, value, "IsFreePlan"); } 
        }

    }
}
