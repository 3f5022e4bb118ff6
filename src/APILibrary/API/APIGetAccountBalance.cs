/*
 * Requests the account's storage, download and cash figures and parses them into an AccountBalance
 * for the callback. The quick flag is sent with a fixed refresh action. Any non-zero status is
 * reported as not logged on, and status "0" builds the balance from the reply keys.
 */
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
            // A bool formats as "True" or "False", so the server receives quick=True or
            // quick=False.
            string query = string.Format("action=refresh&quick={0}", this.quick);
            base.BeginSendRequest(url + "&" + query, "", null, null, null, "");
        }

        protected override void EndRequestToServer(TALRORO.WindowsPhoneDataEntities.MOD.FuncResult<bool> fRet)
        {
            FuncResult<AccountBalance> result = new FuncResult<AccountBalance>();
            if (fRet.Result)
            {
                string statusText = "";
                if (this.mapResults.TryGetValue("RETURN_STATUS", out statusText))
                {
                    result.status = int.Parse(statusText);
                    fRet.status = int.Parse(statusText);
                    // Every non-zero code maps to the not-logged-on text. Only fRet.Result is
                    // cleared here, so result.Result keeps the value FuncResult starts with.
                    if (statusText != "0")
                    {
                        fRet.Result = false;
                        result.Description = DictUtil.GetResource("API.NotLogOn");
                    }
                    else
                    {
                        // Each key must be present or the indexer throws. Unparsable values fall
                        // back to the 0 passed to the converter.
                        AccountBalance balance = new AccountBalance();
                        balance.Maxspace = StringUtil.StrToLong(this.mapResults["RETURN_MAXSPACE"], 0L);
                        balance.FileSpaceUsed = StringUtil.StrToLong(this.mapResults["RETURN_FILESPACEUSED"], 0L);
                        balance.CashBalance = StringUtil.StrToDouble(this.mapResults["RETURN_CASHBALANCE"], 0.0);
                        balance.MaxdownloadBytes = StringUtil.StrToLong(this.mapResults["RETURN_MAXDOWNLOADBYTES"], 0L);
                        balance.UsedDownloadBytes = StringUtil.StrToLong(this.mapResults["RETURN_USEDDOWNLOADBYTES"], 0L);
                        result.Result = true;
                        result.ObjValue = balance;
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
            // The callback receives the new result, not fRet.
            Action<FuncResult<AccountBalance>> actionCallback = this.ActionCallback;
            if (actionCallback != null)
            {
                actionCallback(result);
            }
        }
    }
}
