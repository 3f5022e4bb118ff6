/*
 * Sends a license key to the allocate-license endpoint together with a camera name, live-view
 * host, hardware ID and four streaming URLs. The constructor only stores these values.
 * SendRequestToServer builds the query string and starts the request. EndRequestToServer reads the
 * server's RETURN_STATUS, maps it onto the FuncResult and hands that to ActionCallback.
 */
using System;
using TALRORO.WindowsPhoneDataEntities.MOD;
using TALRORO.Common.Util;

namespace TALRORO.APILibrary.API
{
    public class APIAllocateLicense : APIBase<bool>
    {
        string _CameraLicenseKey;
        string _CameraName;
        string _liveviewHost;
        string _hardWareID;
        string _LiveStreamingURL1;
        string _LiveStreamingURL2;
        string _LiveStreamingURL3;
        string _LiveStreamingURL4;
        /// <summary>
        /// All eight values are stored as given; none is checked here.
        /// </summary>
        public APIAllocateLicense(string CameraLicenseKey, string CameraName, string liveviewHost, string HardWareID, string LiveStreamingURL1, string LiveStreamingURL2, string LiveStreamingURL3, string LiveStreamingURL4)
        {
            _CameraLicenseKey = CameraLicenseKey;
            _CameraName = CameraName;
            _liveviewHost = liveviewHost;
            _hardWareID = HardWareID;
            _LiveStreamingURL1 = LiveStreamingURL1;
            _LiveStreamingURL2 = LiveStreamingURL2;
            _LiveStreamingURL3 = LiveStreamingURL3;
            _LiveStreamingURL4 = LiveStreamingURL4;
        }

        public override void SendRequestToServer()
        {
            try
            {
                // Construct URL with license and camera details as parameters
                string url = this.GetBaseUrlWithSessionID(APIURLsPool.API_AllocateLicense, false);

                // Only the license key and camera name pass through Uri.EscapeDataString; the
                // host, hardware ID and streaming URLs are appended exactly as given. A null key
                // or camera name makes EscapeDataString throw, and the catch below then ends the
                // method before BeginSendRequest is reached.
                string parameters = "CameraLicenseKey=" + Uri.EscapeDataString(this._CameraLicenseKey) + "&CameraName=" + Uri.EscapeDataString(this._CameraName) + "&liveviewHost=" + this._liveviewHost
                    + "&HardwareID=" + _hardWareID
                    + "&LiveStreamingURL1=" + _LiveStreamingURL1
                    + "&LiveStreamingURL2=" + _LiveStreamingURL2
                    + "&LiveStreamingURL3=" + _LiveStreamingURL3
                    + "&LiveStreamingURL4=" + _LiveStreamingURL4;

                // Send HTTP request			
                BeginSendRequest(url + "&" + parameters);
            }
            catch (System.Exception)
            {

            }
        }

        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
            // When Result is false on entry, the transport failed and only the network message is
            // set.
            if (fRet.Result)
            {

                string result = "";
                if (this.mapResults.TryGetValue("RETURN_STATUS", out result))
                {
                    fRet.status = int.Parse(result);
                    // "0" means success. Codes 1 to 4 map to messages here, and this endpoint has
                    // no case for 5. Any unmapped nonzero code sets Result false and leaves
                    // Description unchanged.
                    if (result != "0")
                    {
                        fRet.Result = false;
                        if (result == "1")
                        {
                            fRet.Description = DictUtil.GetResource("API.NotLogOn");
                        }
                        else if (result == "2")
                        {
                            fRet.Description = DictUtil.GetResource("API.NoCameraName");
                        }

                        else if (result == "3")
                        {
                            fRet.Description = DictUtil.GetResource("API.CameraNotExist");
                        }

                        else if (result == "4")
                        {
                            fRet.Description = DictUtil.GetResource("API.FailAssociateCamera");
                        }
                    }
                    else
                    {
                        fRet.Description = DictUtil.GetResource("API.Successful");
                    }
                }
                else
                {
                    // A reply without RETURN_STATUS is treated as a failure.
                    fRet.Result = false;
                    fRet.Description = DictUtil.GetResource("API.ServerUnknowError");
                }
            }
            else
            {
                fRet.Description = DictUtil.GetResource("API.Network.Error");
            }

            // Runs on every path that reaches EndRequestToServer, success or failure.
            if (this.ActionCallback != null)
            {
                ActionCallback(fRet);
            }
        }
    }
}
