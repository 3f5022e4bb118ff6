/*
 * Holds a group's authentication settings for binding: default quotas applied to new users, flags
 * for automatic user creation and credential caching, and a filter with its type. Each setter
 * passes its property name as a literal, and nothing is derived or validated here.
 */
namespace TALRORO.WindowsPhoneDataEntities.MOD
{
    public class AuthenticationSetting : BindableBase
    {
        private long defaultMaxSpace;
        //default space in group,set default value when create a user in TALRORO Cloud,by MB.
        public long DefaultMaxSpace
        {
            get
            {
                return defaultMaxSpace;
            }
            set
            {
                // The literal must match the property name. Renaming the property without this
                // string leaves bindings unrefreshed.
                SetProperty(ref defaultMaxSpace, value, "DefaultMaxSpace");
            }
        }
        private long defaultMaxDownloadBytes;
        public long DefaultMaxDownloadBytes
        {
            //default space in group,set default value when create a user in TALRORO Cloud,by MB.
            get
            {
                return defaultMaxDownloadBytes;
            }
            set
            {
                SetProperty(ref defaultMaxDownloadBytes, value, "DefaultMaxDownloadBytes");
            }
        }
        private bool autoCreateUser;
        /// <summary>
        /// A plain flag with no dependent properties.
        /// </summary>
        public bool AutoCreateUser
        {
            get
            {
                return autoCreateUser;
            }
            set
            {
                SetProperty(ref autoCreateUser, value, "AutoCreateUser");
            }
        }
        private bool cacheCredential;
        public bool CacheCredential
        {
            get
            {
                return cacheCredential;
            }
            set
            {
                SetProperty(ref cacheCredential, value, "CacheCredential");
            }
        }
        //0-vision,1-dimension
        private int filterType;
        public int FilterType
        {
            get
            {
                return filterType;
            }
            set
            {
                SetProperty(ref filterType, value, "FilterType");
            }
        }
        private string filter;
        /// <summary>
        /// Holds free text. FilterType, not this class, decides how it is read.
        /// </summary>
        public string Filter
        {
            get
            {
                return filter;
            }
            set
            {
                SetProperty(ref filter, value, "Filter");
            }
        }

    }
}
