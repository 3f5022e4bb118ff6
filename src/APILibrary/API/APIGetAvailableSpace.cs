/*
 * Asks the server how much space is left under a shared root path and returns it as a long.
 * SendRequestToServer escapes the path into the query. EndRequestToServer maps status codes to
 * localized texts and, on status "0", defers to the GetValueFromServer override to read the
 * number.
 */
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
            // This path is escaped with UriUtil.EscapeDataString, not Uri.EscapeDataString as in
            // the sibling requests.
            string query = "SharePath=" + UriUtil.EscapeDataString(this._pathofRoot);
            base.BeginSendRequest(url + "&" + query, "", null, null, null, "");
        }

        protected override void EndRequestToServer(TALRORO.WindowsPhoneDataEntities.MOD.FuncResult<bool> fRet)
        {
            FuncResult<long> result = new FuncResult<long>();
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
                        // Code 1 means logon failed and code 2 means an invalid share path. Other
                        // non-zero codes leave Description unset.
                        if (statusText == "1")
                        {
                            result.Description = DictUtil.GetResource("API.LogonFailed");
                        }
                        else if (statusText == "2")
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
                    // A reply with no status gets the server-unknown-error text, not the generic
                    // error used elsewhere.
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

        /// <summary>
        /// The base version runs first. RETURN_AVAILABLESPACE must be present or the indexer
        /// throws, and unparsable text becomes 0.
        /// </summary>
        protected override void GetValueFromServer(FuncResult<long> fres)
        {
            base.GetValueFromServer(fres);
            long availableSpace = StringUtil.StrToLong(this.mapResults["RETURN_AVAILABLESPACE"], 0L);
            fres.ObjValue = availableSpace;
        }
    }
}
