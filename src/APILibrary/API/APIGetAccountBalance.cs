namespace TALRORO.APILibrary.API
{
    using TALRORO.Common;
    using TALRORO.Common.Util;
    using TALRORO.WindowsPhoneDataEntities.MOD;
    using System;

    public class APIGetAccountBalance : APIBase<AccountBalance>
    {
        private bool quick;

        public APIGetAccountBalance(bool quickSet)
        {
            this.quick = quickSet;
        }

        public override void SendRequestToServer()
        {
            string url = base.GetBaseUrlWithSessionID(APIURLsPool.API_GetAccountBalance, false, "");
            string str2 = string.Format("action=refresh&quick={0}", this.quick);
            base.BeginSendRequest(url + "&" + str2, "", null, null, null, "");
        }

        protected override void EndRequestToServer(TALRORO.WindowsPhoneDataEntities.MOD.FuncResult<bool> fRet)
        {
            FuncResult<AccountBalance> result = new FuncResult<AccountBalance>();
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
                        result.Description = DictUtil.GetResource("API.NotLogOn");
                    }
                    else
                    {
                        AccountBalance balance1 = new AccountBalance();
                        balance1.Maxspace = StringUtil.StrToLong(this.mapResults["RETURN_MAXSPACE"], (long)0);
                        balance1.FileSpaceUsed = StringUtil.StrToLong(this.mapResults["RETURN_FILESPACEUSED"], (long)0);
                        balance1.CashBalance = StringUtil.StrToDouble(this.mapResults["RETURN_CASHBALANCE"], 0.0);
                        balance1.MaxdownloadBytes = StringUtil.StrToLong(this.mapResults["RETURN_MAXDOWNLOADBYTES"], (long)0);
                        balance1.UsedDownloadBtye = StringUtil.StrToLong(this.mapResults["RETURN_USEDDOWNLOADBYTES"], (long)0);
                        result.Result = true;
                        result.ObjValue = balance1;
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
            Action<FuncResult<AccountBalance>> actionCallback = this.ActionCallback;
            if (actionCallback != null)
            {
                actionCallback(result);
            }
        }
    }
}
