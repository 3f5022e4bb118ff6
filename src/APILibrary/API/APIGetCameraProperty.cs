/*
 * Fetches one camera's stored settings by its path and hands them to ActionCallback as a
 * CameraProperty. SendRequestToServer sends the escaped path on the session URL. The inherited
 * request machinery then calls EndRequestToServer, which reads RETURN_STATUS and calls
 * GetValueFromServer only on status 0 to copy the response fields. The callback receives a fresh
 * FuncResult built here, not the transport result it was given.
 */
using TALRORO.Common.Util;
using TALRORO.WindowsPhoneDataEntities.MOD;

namespace TALRORO.APILibrary.API
{
    public class APIGetCameraProperty : APIBase<CameraProperty>
    {
        /// <summary>
        /// Camera path given to the constructor; it is sent unchanged apart from URL escaping.
        /// </summary>
        private string _cameraPath;
        public APIGetCameraProperty(string Camerapath)
        {
            _cameraPath = Camerapath;
        }

        public override void SendRequestToServer()
        {
            string apiUrl = GetBaseUrlWithSessionID(APIURLsPool.API_GetCameraProperty, false);
            // Joining with '&' on the next line assumes the session URL already carries a query
            // string. Escaping keeps characters such as spaces or '&' in the path from splitting
            // the query.
            string paramters = "Camerapath=" + UriUtil.EscapeDataString(_cameraPath);
            BeginSendRequest(apiUrl + "&" + paramters);
        }


        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
            FuncResult<CameraProperty> res = new FuncResult<CameraProperty>();

            if (fRet.Result)
            {
                string strStatus = "";
                if (mapResults.TryGetValue("RETURN_STATUS", out strStatus))
                {
                    // int.Parse throws on a non-numeric status, so the server must send an integer
                    // here.
                    res.status = int.Parse(strStatus);
                    fRet.status = int.Parse(strStatus);
                    // Codes 1 to 4 each pick a localized message by resource key; any other
                    // nonzero code keeps the existing description.
                    if (strStatus != "0")
                    {
                        fRet.Result = false;
                        if (strStatus == "1")
                        {
                            res.Description = DictUtil.GetResource("API.LogonFailed");
                        }
                        else if (strStatus == "2")
                        {
                            res.Description = DictUtil.GetResource("API.NoCameraPath");
                        }
                        else if (strStatus == "3")
                        {
                            res.Description = DictUtil.GetResource("API.Permission");
                        }
                        else if (strStatus == "4")
                        {
                            res.Description = DictUtil.GetResource("API.NoCamera");
                        }
                    }
                    else
                    {
                        GetValueFromServer(res);
                    }
                }
                else
                {
                    res.Result = false;
                    res.Description = DictUtil.GetResource("API.ServerUnknowError");
                }

            }
            else
            {
                res.Result = false;
                res.Description = fRet.Description;
            }

            if (ActionCallback != null) ActionCallback(res);
        }

        protected override void GetValueFromServer(FuncResult<CameraProperty> fres)
        {
            base.GetValueFromServer(fres);

            // Every field is read with the indexer, so each of these keys must be present on a
            // status-0 reply. Only the last upload time is parsed; the server date stays a raw
            // string.
            CameraProperty cameraInfo = new CameraProperty();
            cameraInfo.DESCR = mapResults["RETURN_DESCR"];
            cameraInfo.CameraID = mapResults["RETURN_CAMERAID"];
            cameraInfo.CameraUser = mapResults["RETURN_CAMERAUSER"];
            cameraInfo.CameraPWS = mapResults["RETURN_CAMERAPWS"];
            cameraInfo.Resolution = mapResults["RETURN_RESOLUTION"];
            cameraInfo.Framerate = mapResults["RETURN_FRAMERATE"];
            cameraInfo.Retention = mapResults["RETURN_RETENSION"];
            cameraInfo.Motion = mapResults["RETURN_MOTION"];
            cameraInfo.LiveHost = mapResults["RETURN_LIVEHOST"];
            cameraInfo.LastUploadTime = StringUtil.StrToDate(mapResults["RETURN_LASTUPLOADTIME"]);
            cameraInfo.ServerTime = mapResults["RETURN_DATE"];

            fres.ObjValue = cameraInfo;
        }
    }
}
