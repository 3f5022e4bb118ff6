/*
 * Reads the service's client settings into a UrlSettings: FTP host, port, streaming and thumbnail
 * endpoints, camera auto-detection and license binding. The request carries only the session URL.
 * EndRequestToServer fills the result only when the transport succeeded; otherwise the callback
 * gets an empty FuncResult with default fields.
 */
using TALRORO.Common;
using TALRORO.Common.Util;
using TALRORO.WindowsPhoneDataEntities.MOD;
using System;

namespace TALRORO.APILibrary.API
{
    public class APIGetSettings : APIBase<UrlSettings>
    {
        /// <summary>
        /// Holds the last URL sent, set by SendRequestToServer.
        /// </summary>
        private string apiURL;


        public override void SendRequestToServer()
        {
            apiURL = GetBaseUrlWithSessionID(APIURLsPool.API_GetSettings, false);
            BeginSendRequest(apiURL);
        }


        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
            FuncResult<UrlSettings> res = new FuncResult<UrlSettings>();

            if (fRet.Result)
            {
                GetValueFromServer(res);
            }

            if (ActionCallback != null) ActionCallback(res);
        }

        protected override void GetValueFromServer(FuncResult<UrlSettings> fres)
        {
            base.GetValueFromServer(fres);

            string ftpHost = string.Empty;
            string sessionID = string.Empty;
            string strPort = string.Empty;
            string streamingapi = string.Empty;
            string thumbnailapi = string.Empty;
            string autoDetectCamera = string.Empty;
            mapResults.TryGetValue("RETURN_FTPHOSTING", out ftpHost);
            mapResults.TryGetValue("RETURN_PORT", out strPort);
            mapResults.TryGetValue("RETURN_STEAMINGAPI", out streamingapi);
            mapResults.TryGetValue("RETURN_THUMBNAILAPI", out thumbnailapi);
            mapResults.TryGetValue("RETURN_AUTODETECTCAMERA", out autoDetectCamera);

            // Any exception while looking up or converting RETURN_USERLICENSEBOUND makes the flag
            // true, while a value StrToBool cannot read falls back to its default of false.
            bool isUserLicenseBound;
            try
            {
                isUserLicenseBound = StringUtil.StrToBool(mapResults["RETURN_USERLICENSEBOUND"], false);
            }
            catch (Exception)
            {
                isUserLicenseBound = true;
            }
            // A missing or empty auto-detect value counts as enabled.
            if (string.IsNullOrEmpty(autoDetectCamera))
            {
                autoDetectCamera = "true";
            }

            UrlSettings urlSettings = new UrlSettings
            {
                FTPHosting = ftpHost,
                PortNum = strPort,
                StreamAPI = streamingapi,
                ThumbAPI = thumbnailapi,
                AutoDetectCamera = CompareString(autoDetectCamera,"true"),
                IsUseCameralicense = isUserLicenseBound,
            };
            fres.ObjValue = urlSettings;
        }

        /// <summary>
        /// Culture-sensitive, case-insensitive equality: 'TRUE' and 'True' match 'true', while '1'
        /// or 'yes' do not, so those values turn auto-detection off.
        /// </summary>
        private bool CompareString(string A, string B)
        {
            return 0 == string.Compare(A, B, ignoreCase: true);
        }
    }
}
