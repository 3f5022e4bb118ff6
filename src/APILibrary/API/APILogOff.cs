/*
 * Ends the current session by calling the logon endpoint with Logoff=true, and reports the outcome
 * through the transport result object itself.
 */
using TALRORO.Common;
using TALRORO.Common.Util;
using TALRORO.WindowsPhoneDataEntities.MOD;

namespace TALRORO.APILibrary.API
{
    public class APILogOff : APIBase<bool>
    {
        public APILogOff()
        {

        }

        public override void SendRequestToServer()
        {
            string url = GetBaseUrlWithSessionID(APIURLsPool.API_Logon, false);
            string param = "Logoff=true";
            BeginSendRequest(url + "&" + param);
        }

        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
            if (fRet.Result)
            {
                string strStatus = "";
                if (mapResults.TryGetValue("RETURN_STATUS", out strStatus))
                {
                    fRet.status = int.Parse(strStatus);
                    // Any nonzero status gets one generic error text, while status 0 sets ObjValue
                    // true with a success message. A reply without RETURN_STATUS leaves fRet as it
                    // arrived.
                    if (strStatus != "0")
                    {
                        fRet.Result = false;
                        fRet.Description = DictUtil.GetResource("API.Error");
                    }
                    else
                    {
                        GetValueFromServer(fRet);
                    }
                }
            }
            else
            {
                fRet.Result = false;

                // A transport failure keeps any description it already has and adds the generic
                // network text only when none was given.
                if (string.IsNullOrEmpty(fRet.Description))
                    fRet.Description = DictUtil.GetResource("API.Network.Error");
            }

            if (ActionCallback != null) ActionCallback(fRet);
        }

        protected override void GetValueFromServer(FuncResult<bool> fres)
        {
            base.GetValueFromServer(fres);
            fres.ObjValue = true;
            fres.Description = DictUtil.GetResource("API.Successful");
        }
    }
}
