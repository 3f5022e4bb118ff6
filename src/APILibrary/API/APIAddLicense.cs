/*
 * Sends a camera license key to the add-license endpoint and turns the reply into a
 * FuncResult<bool> for the caller. SendRequestToServer builds the session URL with the key
 * parameter and hands it to BeginSendRequest. EndRequestToServer runs later with the transport
 * outcome, reads RETURN_STATUS from mapResults, picks a localized message and passes the result to
 * ActionCallback.
 */
using TALRORO.Common.Util;
using TALRORO.WindowsPhoneDataEntities.MOD;

namespace TALRORO.APILibrary.API
{
    public class APIAddLicense : APIBase<bool>
    {
        string _CameraLicenseKey;

        /// <summary>
        /// Only stores the key; nothing is sent until SendRequestToServer is called.
        /// </summary>
        public APIAddLicense(string CameraLicenseKey)
        {
            _CameraLicenseKey = CameraLicenseKey;
        }

        public override void SendRequestToServer()
        {
            // Construct URL with license key as parameter
            string url = this.GetBaseUrlWithSessionID(APIURLsPool.API_AddLicense, false);

            string parameters = "CameraLicenseKey =" + this._CameraLicenseKey;

            // Send HTTP request			
            BeginSendRequest(url + "&" + parameters);
        }

        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
            // On entry Result reflects transport success; when false, only the network message is
            // set and Result stays false.
            if (fRet.Result)
            {

                string result = "";
                if (this.mapResults.TryGetValue("RETURN_STATUS", out result))
                {
                    fRet.status = int.Parse(result);
                    // "0" is the only success code. Codes 1 to 5 each get a message, while any
                    // other nonzero code, e.g. "7", sets Result false and leaves Description as it
                    // came in.
                    if (result != "0")
                    {
                        fRet.Result = false;
                        if (result == "1")
                        {
                            fRet.Description = DictUtil.GetResource("API.NotLogOn");
                        }

                        else if (result == "2")
                        {
                            fRet.Description = DictUtil.GetResource("API.LicenseInvalid");
                        }

                        else if (result == "3")
                        {
                            fRet.Description = DictUtil.GetResource("API.LicenseUsedByOther");
                        }
                        else if (result == "4")
                        {
                            fRet.Description = DictUtil.GetResource("API.LicenseUsedByCamera");
                        }
                        else if (result == "5")
                        {
                            fRet.Description = DictUtil.GetResource("API.FailAddLicense");
                        }
                    }
                    else
                    {
                        fRet.Description = DictUtil.GetResource("API.Successful");
                    }
                }
                else
                {
                    // A reply without RETURN_STATUS counts as a failure even though the transport
                    // succeeded.
                    fRet.Result = false;
                    fRet.Description = DictUtil.GetResource("API.ServerUnknowError");
                }
            }
            else
            {
                fRet.Description = DictUtil.GetResource("API.Network.Error");
            }

            // Reached on every path, including network failure; with no callback registered the
            // result is dropped.
            if (this.ActionCallback != null)
            {
                ActionCallback(fRet);
            }
        }
    }
}
