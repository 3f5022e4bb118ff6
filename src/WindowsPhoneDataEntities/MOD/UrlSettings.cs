/*
 * Bindable URL settings. FTP host, port, stream API and thumbnail API pass through SetProperty
 * with explicit property names; the port is kept as a string.
 */
namespace TALRORO.WindowsPhoneDataEntities.MOD
{
    public class UrlSettings: BindableBase
    {
        string ftpHosting;
        public string FTPHosting { get { return ftpHosting; } set { SetProperty(ref ftpHosting, value, "FTPHosting"); } }

        string portNum;
        public string PortNum { get { return portNum; } set { SetProperty(ref portNum, value, "PortNum"); } }
        
        string streamAPI;
        public string StreamAPI { get { return streamAPI; } set { SetProperty(ref streamAPI, value, "StreamAPI"); } }
       
        string thumbAPI;
        public string ThumbAPI { get { return thumbAPI; } set { SetProperty(ref thumbAPI, value, "ThumbAPI"); } }

        /// <summary>
        /// These two flags are plain auto-properties and do not go through SetProperty.
        /// </summary>
        public bool AutoDetectCamera { get; set; }

        public bool IsUseCameralicense { get; set; }
    }
}
