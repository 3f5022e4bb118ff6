/*
 * Asks the server for the web application address and stores its host in
 * WellaNoSystem.Instance.Host.
 */
using TALRORO.Common;
using TALRORO.Common.Util;
using TALRORO.WindowsPhoneDataEntities.MOD;
using System;

namespace TALRORO.APILibrary.API
{
    public class APIRedirect : APIBase<bool>
    {
        public APIRedirect()
        {

        }

        public override void SendRequestToServer()
        {
            string url = GetBaseUrlWithSessionID(APIURLsPool.API_Redirect, false);
            BeginSendRequest(url);
        }

        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
            if (fRet.Result)
            {
                string WebappURL = "";
                if (mapResults.TryGetValue("RETURN_WEBAPPURL", out WebappURL))
                {
                    string strHost = string.Empty;

                    int spos = WebappURL.IndexOf("://");
                    if (spos > 0)
                    {
                        strHost = WebappURL.Substring(spos + 3);
                    }
                    else
                    {
                        strHost = WebappURL;
                    }

                    WellaNoSystem.Instance.Host = strHost;
                }
                else
                {
                    // A reply lacking RETURN_WEBAPPURL counts as a failure, while a transport
                    // failure is passed to the callback unchanged.
                    fRet.Result = false;
                    fRet.Description = DictUtil.GetResource("API.ServerUnknowError");
                }
            }

            if (ActionCallback != null) ActionCallback(fRet);
        }
    }
}
