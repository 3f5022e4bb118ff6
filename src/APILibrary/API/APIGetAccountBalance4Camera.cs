/*
 * Requests the account details for a camera type and hands an AccountBalance4Camera to the
 * callback. On status "0", EndRequestToServer delegates parsing to the GetValueFromServer
 * override, which calls the base version first and then sets ObjValue. A non-zero status is
 * reported as not logged on, and a missing status as a generic error.
 */
namespace TALRORO.APILibrary.API
{
    using System;
    using TALRORO.Common;
    using TALRORO.Common.Util;
    using TALRORO.WindowsPhoneDataEntities.MOD;

    public class APIGetAccountBalance4Camera : APIBase<AccountBalance4Camera>
    {
        private string camtype;

        public APIGetAccountBalance4Camera(string cameratype)
        {
            this.camtype = cameratype;
        }

        public override void SendRequestToServer()
        {
            string url = base.GetBaseUrlWithSessionID(APIURLsPool.API_GetAccountBalance4Camera, false, "");
            // The camera type is lower-cased but not URL-escaped. A null camera type throws
            // NullReferenceException at this line.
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
                    // Every non-zero code gets the not-logged-on text, and only fRet.Result is
                    // cleared.
                    if (statusText != "0")
                    {
                        fRet.Result = false;
                        result.Description = DictUtil.GetResource("API.NotLogOn");
                    }
                    else
                    {
                        // The override below fills in the result, including ObjValue.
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
            // The base implementation runs before the balance is built, so anything it sets on
            // fres is in place first.
            base.GetValueFromServer(fres);
            AccountBalance4Camera balance = new AccountBalance4Camera();
            // Each indexed key must exist or KeyNotFoundException escapes, and the callback is
            // never reached.
            balance.Cash = StringUtil.StrToDouble(this.mapResults["RETURN_CASHBALANCE"], 0.0);
            balance.Name = this.mapResults["RETURN_USERNAME"];
            balance.Email = this.mapResults["RETURN_EMAIL"];
            balance.UserType = this.mapResults["RETURN_USERTYPE"];
            balance.LicenceSum = StringUtil.StrToInt(this.mapResults["RETURN_MAXINUMCAMERALICENCES"], 0);
            balance.LicenceUsed = StringUtil.StrToInt(this.mapResults["RETURN_USEDCAMERALICENSES"], 0);
            balance.Resolution = this.mapResults["RETURN_RESOLUTION"];
            balance.Retention = this.mapResults["RETURN_RETENTION"];
            // The fallbacks apply when text does not parse: frame rate 1000, upload frequency 60
            // and clip duration 60.
            balance.Framerate = StringUtil.StrToDouble(this.mapResults["RETURN_FREQUENCY"], 1000);
            balance.ExpirationDate = this.mapResults["RETURN_EXPIRATIONDATE"];
            balance.VideoUploadFrequency = StringUtil.StrToInt(this.mapResults["RETURN_VIDEOUPLOADFREQUENCY"], 60);
            balance.VideoClipDuration = StringUtil.StrToInt(this.mapResults["RETURN_VIDEOCLIPDURATION"], 60);
            balance.IsMotionDetection = StringUtil.StrToBool(this.mapResults["RETURN_ISMOTIONDETECTION"],false);
            balance.IsFreePlan = StringUtil.StrToBool(this.mapResults["RETURN_ISFREEPLAN"], false);
            balance.UserTypeWithTrial = StringUtil.StrToInt(this.mapResults["RETURN_USERTYPEWITHTRIAL"], 0);
            // RETURN_PASTDUE is the only optional key. When it is absent, pastDue becomes null and
            // goes to StrToBool with false as its fallback.
            string pastDue = "";
            this.mapResults.TryGetValue("RETURN_PASTDUE", out pastDue);
            balance.PastDue = StringUtil.StrToBool(pastDue,false);
            fres.ObjValue = balance;
        }
    }
}
