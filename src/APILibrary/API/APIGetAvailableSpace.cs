namespace TALRORO.APILibrary.API
{
    using TALRORO.Common;
    using TALRORO.Common.Util;
    using TALRORO.WindowsPhoneDataEntities.MOD;
    using System.Runtime.CompilerServices;

    public class APIGetAvailableSpace : APIBase<long>
    {
        private string _pathofRoot;

        public APIGetAvailableSpace(string pathofRoot)
        {
            this._pathofRoot = pathofRoot;
        }

        public override void SendRequestToServer()
        {
            string url = base.GetBaseUrlWithSessionID(APIURLsPool.APIGetAvailableSpace, false, "");
            string str2 = "SharePath=" + UriUtil.EscapeDataString(this._pathofRoot);
            base.BeginSendRequest(url + "&" + str2, "", null, null, null, "");
        }

        protected override void EndRequestToServer(TALRORO.WindowsPhoneDataEntities.MOD.FuncResult<bool> fRet)
        {
            FuncResult<long> result = new FuncResult<long>();
            if (fRet.Result)
            {
                string str = "";
                if (this.mapResults.TryGetValue("RETURN_STATUS", out str))
                {
                    result.status = int.Parse(str);
                    fRet.status = int.Parse(str);
                    if (str != "0")
                    {
                        fRet.Result = false;
                        if (str == "1")
                        {
                            result.Description = DictUtil.GetResource("API.LogonFailed");
                        }
                        else if (str == "2")
                        {
                            result.Description = DictUtil.GetResource("API.SharePathIsInvalid");
                        }
                    }
                    else
                    {
                        this.GetValueFromServer(result);
                    }                  
                }
                else
                {
                    result.Result = false;
                    result.Description = DictUtil.GetResource("API.ServerUnknowError");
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

        protected override void GetValueFromServer(FuncResult<long> fres)
        {
            base.GetValueFromServer(fres);
            long num1 = StringUtil.StrToLong(this.mapResults["RETURN_AVAILABLESPACE"], (long)0);
            fres.ObjValue = num1;
        }
    }
}
