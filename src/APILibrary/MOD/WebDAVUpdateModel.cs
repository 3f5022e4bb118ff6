/*
 * Bindable model holding a version string and a download URL. Both setters go through
 * BindableBase.SetProperty.
 */
using System;
using TALRORO.WindowsPhoneDataEntities.MOD;

namespace TALRORO.APILibrary.MOD
{
    public class WebDAVUpdateModel : BindableBase
    {
        string version;
        /// <summary>
        /// The newest available version
        /// </summary>
        public string Version
        {
            get { return version; }
            set { this.SetProperty(ref version, value); }
        }

        string downloadUrl;
        public string DownloadUrl
        {
            get { return downloadUrl; }
            set { this.SetProperty(ref downloadUrl, value); }
        }
    }
}
