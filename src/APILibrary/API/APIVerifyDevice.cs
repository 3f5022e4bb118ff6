/*
 * Sends the session and device IDs to the device verification endpoint and turns the server's
 * RETURN_STATUS into the result. Status "0" succeeds, any other code fails, with a localized
 * description for codes 1 to 3. The base class delivers the transport result to
 * EndRequestToServer, which passes it to ActionCallback when one is set.
 */
using TALRORO.Common.Util;
using TALRORO.WindowsPhoneDataEntities.MOD;
using System;

namespace TALRORO.APILibrary.API
{
    /// <summary>
    /// verify device
    /// </summary>
    public class APIVerifyDevice : APIBase<bool>
    {
        private string SessionID { get; set; }
        private string DeviceID { get; set; }

        public APIVerifyDevice(string sessionID, string deviceID)
        {
            this.SessionID = sessionID;
            this.DeviceID = deviceID;
        }

        public override void SendRequestToServer()
        {
            var baseUrl = GetBaseUrl(APIURLsPool.API_VerifyDevice,true);

            string p = "SesID=" + this.SessionID + "&DeviceID=" + this.DeviceID;

            this.BeginSendRequest(baseUrl + "&" + p);
        }

        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
            if (fRet.Result)
            {
                String reStatus = "";
                if (mapResults.TryGetValue("RETURN_STATUS", out reStatus))
                {
                    // A non-numeric RETURN_STATUS makes int.Parse throw before the callback runs.
                    fRet.status = int.Parse(reStatus);

                    if (reStatus != "0")
                    {
                        fRet.Result = false;

                        // Codes 1, 2 and 3 get specific messages; any other non-zero code fails
                        // with the description left as the transport set it.
                        if (reStatus == "1")
                        {
                            fRet.Description = DictUtil.GetResource("API.LogonRequire");
                        }
                        else if (reStatus == "2")
                        {
                            fRet.Description = DictUtil.GetResource("API.VerifyDeviceStatusCode2");
                        }
                        else if (reStatus == "3")
                        {
                            fRet.Description = DictUtil.GetResource("API.DeviceRequire");
                        }
                    }
                    else
                    {
                        fRet.Description = DictUtil.GetResource("API.Successful");
                    }
                }
                else
                {
                    // A response without a status is treated as an unknown server error.
                    fRet.Result = false;
                    fRet.Description = DictUtil.GetResource("API.ServerUnknowError");
                }
            }
            else
            {
                // For a transport failure Result stays false and only a network error description
                // is added.
                fRet.Description = DictUtil.GetResource("API.Network.Error");
            }

            if (ActionCallback != null)
                ActionCallback(fRet);

        }
    }
}
