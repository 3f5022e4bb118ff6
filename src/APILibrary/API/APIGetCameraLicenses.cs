/*
 * Fetches the account's camera licenses. The server sends them as one flat key-value map with
 * numbered key suffixes, and EndRequestToServer rebuilds those suffixes into a list of
 * CameraLicenses. A non-zero status reports not logged on. A successful reply with three or fewer
 * keys yields success with a null list, and otherwise one entry is built per suffix index.
 */
namespace TALRORO.APILibrary.API
{
    using TALRORO.Common;
    using TALRORO.Common.Util;
    using TALRORO.WindowsPhoneDataEntities.MOD;
    using System;
    using System.Collections.Generic;

    public class APIGetCameraLicenses : APIBase<List<CameraLicenses>>
    {
        /// <summary>
        /// Sent to the server as the returnType query parameter.
        /// </summary>
        private int mreturntype;

        private string moutput;

        public APIGetCameraLicenses(int returntype, string output)
        {
            this.mreturntype = returntype;
            this.moutput = output;
        }

        public override void SendRequestToServer()
        {
            // This uses GetUrlWithSessionID rather than the GetBaseUrlWithSessionID used by the
            // sibling requests.
            string urlWithSessionID = this.GetUrlWithSessionID(APIURLsPool.API_GetCameraLicenses, false, "");
            urlWithSessionID = urlWithSessionID + "&returnType=" + this.mreturntype.ToString();
            this.BeginSendRequest(urlWithSessionID, "", null, null, null, "");
        }

        protected override void EndRequestToServer(TALRORO.WindowsPhoneDataEntities.MOD.FuncResult<bool> fRet)
        {
            FuncResult<List<CameraLicenses>> result = new FuncResult<List<CameraLicenses>>();
            if (fRet.Result)
            {
                string statusText = "";
                if (this.mapResults.TryGetValue("RETURN_STATUS", out statusText))
                {
                    result.status = int.Parse(statusText);
                    fRet.status = int.Parse(statusText);
                    if (statusText != "0")
                    {
                        fRet.Result = false;
                        result.Description = DictUtil.GetResource("API.NotLogOn");
                    }
                    else if (this.mapResults.Count <= 3)
                    {
                        result.Result = true;
                        result.ObjValue = null;
                    }
                    else
                    {
                        // The count comes from RETURN_CAMERAID_NUM and is 0 when the key is absent
                        // or not numeric.
                        int resutCount = 0;
                        string key = "RETURN_CAMERAID_NUM";
                        if (this.mapResults.ContainsKey(key))
                        {
                            resutCount = StringUtil.StrToInt(this.mapResults[key], 0);
                        }
                        string addstr = "";
                        string basestr = "RETURN_";
                        List<CameraLicenses> list = new List<CameraLicenses>();
                        // The bound is inclusive, so resutCount + 1 items are read. A count of 2
                        // reads suffixes "", "_1" and "_2", giving three licenses, and a count of
                        // 0 still reads the unsuffixed set.
                        for (int i = 0; i <= resutCount; i++)
                        {
                            if (i == 0)
                            {
                                addstr = "";
                            }
                            else
                            {
                                addstr = "_" + i.ToString();
                            }
                            CameraLicenses item = new CameraLicenses();
                            // Every field key must exist for each index, or KeyNotFoundException
                            // aborts the handler before the callback runs.
                            item.CameraID = this.mapResults[basestr + "CAMERAID" + addstr];
                            item.LicenseKeyID = this.mapResults[basestr + "LICENSEKEYID" + addstr];
                            item.CameraLicenseKey = this.mapResults[basestr + "CAMERALICENSEKEY" + addstr];
                            item.CameraOrderID = this.mapResults[basestr + "CAMERAORDERID" + addstr];
                            item.CameraName = this.mapResults[basestr + "CAMERANAME" + addstr];
                            item.CameraUser = this.mapResults[basestr + "CAMERAUSER" + addstr];
                            item.CameraPWS = this.mapResults[basestr + "CAMERAPWS" + addstr];
                            item.HardwareID = this.mapResults[basestr + "HARDWAREID" + addstr];
                            // These times are left as parsed, with no ToLocalTime conversion.
                            item.Createtime = StringUtil.StrToDate(this.mapResults[basestr + "CREATETIME" + addstr]);
                            item.Modifytime = StringUtil.StrToDate(this.mapResults[basestr + "MODIFYTIME" + addstr]);
                            // The status key uses "_" plus i + 1 for every index, so item 0 reads
                            // RETURN_STATUS_1 and item 1 reads RETURN_STATUS_2. The comparison
                            // ignores case: "Actived" gives 1 and anything else gives 0.
                            item.Status = string.Compare(this.mapResults[basestr + "STATUS_" + (i + 1).ToString()], "Actived", true) != 0 ? 0 : 1;
                            item.Type = StringUtil.StrToInt(this.mapResults[basestr + "TYPE" + addstr], 0);
                            item.Retention = this.mapResults[basestr + "RETENTION" + addstr];
                            item.ImageResolution = this.mapResults[basestr + "IMG_RESOLUTION" + addstr];
                            item.ImageFrequency = StringUtil.StrToInt(this.mapResults[basestr + "IMG_FREQUENCY" + addstr], 0);
                            item.ImageIsMotiondetection = StringUtil.StrToBool(this.mapResults[basestr + "IMG_ISMOTIONDETECTION" + addstr], false);
                            item.ImageIsFreePlan = StringUtil.StrToBool(this.mapResults[basestr + "IMG_ISFREEPLAN" + addstr], false);
                            item.VideoResolution = this.mapResults[basestr + "VIDEO_RESOLUTION" + addstr];
                            item.VideoFrequency = StringUtil.StrToDouble(this.mapResults[basestr + "VIDEO_FREQUENCY" + addstr], 0.0);
                            item.VideoClipduration = this.mapResults[basestr + "VIDEO_CLIPDURATION" + addstr];
                            item.VideoIsMotiondetection = StringUtil.StrToBool(this.mapResults[basestr + "VIDEO_ISMOTIONDETECTION" + addstr], false);
                            item.VideoIsFreePlan = StringUtil.StrToBool(this.mapResults[basestr + "VIDEO_ISFREEPLAN" + addstr], false);
                            item.Storetype = StringUtil.StrToInt(this.mapResults[basestr + "STORETYPE" + addstr], 0);
                            item.UploadFrequency = StringUtil.StrToInt(this.mapResults[basestr + "UPLOADFREQUENCY" + addstr], 0);
                            list.Add(item);
                        }
                        result.Result = true;
                        result.ObjValue = list;
                    }
                }
                else
                {
                    result.Result = false;
                    result.Description = DictUtil.GetResource("API.Error");
                }
            }
            else
            {
                result.Result = false;
                result.Description = fRet.Description;
            }
            if (this.ActionCallback != null)
            {
                this.ActionCallback.Invoke(result);
            }
        }
    }
}
