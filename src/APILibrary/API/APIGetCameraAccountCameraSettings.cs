/*
 * Requests the current session's camera account details from the server and turns the returned
 * key/value map into a CameraAccountCameraSettings object. The request says whether the camera
 * works in video or image mode. SendRequestToServer builds and sends the URL. When the base class
 * later passes the transport result to EndRequestToServer, GetValueFromServer fills the object
 * only if the request succeeded, and the result is then handed to ActionCallback.
 */
using TALRORO.Common.Util;
using TALRORO.WindowsPhoneDataEntities.MOD;
namespace TALRORO.APILibrary.API
{
    /// <summary>
    /// 获取摄像头的用户和设备信息，以便进行摄像头设置
    /// </summary>
    public class APIGetCameraAccountCameraSettings: APIBase<CameraAccountCameraSettings>
    {
        /// <summary>
        /// 摄像头是否视频
        /// </summary>
        private bool isVideo;

        public APIGetCameraAccountCameraSettings(bool isvideo)
        {
            this.isVideo = isvideo;
        }

        public override void SendRequestToServer()
        {
            var baseUrl = GetBaseUrlWithSessionID(APIURLsPool.API_GetAccountBalance4Camera);

            // Yields "CameraType=video" when constructed with true and "CameraType=image"
            // otherwise.
            string param = string.Format("CameraType={0}", (isVideo ? "video" : "image"));

            this.BeginSendRequest(baseUrl + "&" + param);

        }

        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
            // A fresh result is always created, so on a failed request the callback receives it
            // with ObjValue left unset.
            FuncResult<CameraAccountCameraSettings> fres = new FuncResult<CameraAccountCameraSettings>();

            if (fRet.Result)
            {
                GetValueFromServer(fres);
                //解析结果并且返回
            }

            // The callback is optional; without one the parsed settings are discarded.
            if (ActionCallback != null)
                ActionCallback(fres);
        }

        protected override void GetValueFromServer(FuncResult<CameraAccountCameraSettings> fres)
        {
            base.GetValueFromServer(fres);

            string username = string.Empty;
            string email = string.Empty;
            string usertype = string.Empty;
            string maximumcameralicences = string.Empty;
            string usedcameralicenses = string.Empty;
            string resolution = string.Empty;
            string frequency = string.Empty;
            string videouploadfrequency = string.Empty;
            string videoclipduration = string.Empty;
            string cashbalance = string.Empty;
            string retention = string.Empty;
            string expirationdate = string.Empty;
            string isfreeplan = string.Empty;

            // With a standard dictionary, a missing key resets the out variable to null, so the
            // string.Empty starting values do not survive for absent fields.
            mapResults.TryGetValue("RETURN_USERNAME",out username);
            mapResults.TryGetValue("RETURN_EMAIL", out email);
            mapResults.TryGetValue("RETURN_USERTYPE", out usertype);
            mapResults.TryGetValue("RETURN_MAXINUMCAMERALICENCES", out maximumcameralicences);
            mapResults.TryGetValue("RETURN_USEDCAMERALICENSES", out usedcameralicenses);
            mapResults.TryGetValue("RETURN_RESOLUTION", out resolution);
            mapResults.TryGetValue("RETURN_FREQUENCY", out frequency);
            mapResults.TryGetValue("RETURN_VIDEOUPLOADFREQUENCY", out videouploadfrequency);
            mapResults.TryGetValue("RETURN_VIDEOCLIPDURATION", out videoclipduration);

            mapResults.TryGetValue("RETURN_CASHBALANCE", out cashbalance);
            mapResults.TryGetValue("RETURN_RETENTION", out retention);
            mapResults.TryGetValue("RETURN_EXPIRATIONDATE", out expirationdate);
            mapResults.TryGetValue("RETURN_ISFREEPLAN", out isfreeplan);

            // Every field is kept as the raw server string; no numbers, dates or flags are parsed
            // here.
            CameraAccountCameraSettings cameraSetting = new CameraAccountCameraSettings
            {
                UserName = username,
                Email = email,
                UserType = usertype,
                MaximumCameraLicenses = maximumcameralicences,
                UsedCameraLicenses = usedcameralicenses,
                Resolution = resolution,
                Frequency = frequency,
                VideoUploadFrequency = videouploadfrequency,
                VideoClipDuration = videoclipduration,
                CashBalance = cashbalance,
                Retention = retention,
                ExpirationDate = expirationdate,
                IsFreePlan = isfreeplan

            };

            fres.ObjValue = cameraSetting;
        }

    }
}
