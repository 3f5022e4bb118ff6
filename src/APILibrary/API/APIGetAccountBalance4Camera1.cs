namespace TALRORO.APILibrary.API
{
    using System;
    using TALRORO.Common;
    using TALRORO.Common.Util;
    using TALRORO.WindowsPhoneDataEntities.MOD;

    public class APIGetAccountBalance4Camera1 : APIBase<AccountBalance4Camera>
    {
        private string camtype;

        public APIGetAccountBalance4Camera1(string cameratype)
        {
            this.camtype = cameratype;
        }

        public override void SendRequestToServer()
        {
            string url = base.GetBaseUrlWithSessionID(APIURLsPool.API_GetAccountBalance4Camera, false, "");
            string query = "CameraType=" + this.camtype.ToString().ToLower();
            base.BeginSendRequest(url + "&" + query, "", null, null, null, "");
        }

        protected override void EndRequestToServer(TALRORO.WindowsPhoneDataEntities.MOD.FuncResult<bool> fRet)
        {
            FuncResult<AccountBalance4Camera> result = new FuncResult<AccountBalance4Camera>();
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
                    else
                    {
                        this.GetValueFromServer(result);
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

        protected override void GetValueFromServer(FuncResult<AccountBalance4Camera> fres)
        {
            base.GetValueFromServer(fres);
            AccountBalance4Camera camera1 = new AccountBalance4Camera();
            camera1.Cash = StringUtil.StrToDouble(this.mapResults["RETURN_CASHBALANCE"], 0.0);
            camera1.Name = this.mapResults["RETURN_USERNAME"];
            camera1.Email = this.mapResults["RETURN_EMAIL"];
            camera1.UserType = this.mapResults["RETURN_USERTYPE"];
            camera1.LicenceSum = StringUtil.StrToInt(this.mapResults["RETURN_MAXINUMCAMERALICENCES"], 0);
            camera1.LicenceUsed = StringUtil.StrToInt(this.mapResults["RETURN_USEDCAMERALICENSES"], 0);
            camera1.Resolution = this.mapResults["RETURN_RESOLUTION"];
            camera1.Retention = this.mapResults["RETURN_RETENTION"];
            camera1.Framerate = StringUtil.StrToDouble(this.mapResults["RETURN_FREQUENCY"], 1000);
            camera1.ExpirationDate = this.mapResults["RETURN_EXPIRATIONDATE"];
            camera1.VideoUploadFrequency = StringUtil.StrToInt(this.mapResults["RETURN_VIDEOUPLOADFREQUENCY"], 60);
            camera1.VideoClipDuration = StringUtil.StrToInt(this.mapResults["RETURN_VIDEOCLIPDURATION"], 60);
            camera1.IsMotionDetection = StringUtil.StrToBool(this.mapResults["RETURN_ISMOTIONDETECTION"],false);
            camera1.IsFreePlan = StringUtil.StrToBool(this.mapResults["RETURN_ISFREEPLAN"], false);
            camera1.UserTypeWithTrial = StringUtil.StrToInt(this.mapResults["RETURN_USERTYPEWITHTRIAL"], 0);
            string pastDue = "";
            this.mapResults.TryGetValue("RETURN_PASTDUE", out pastDue);
            camera1.PastDue = StringUtil.StrToBool(pastDue,false);
            fres.ObjValue = camera1;
        }
    }
}
