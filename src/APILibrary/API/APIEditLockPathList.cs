/*
 * Sends a lock or unlock request for one path and turns the server's key-value reply into a
 * LockItemInfo handed to the callback. The constructor only stores the request parameters, and
 * SendRequestToServer URL-escapes them into a query for BeginSendRequest. EndRequestToServer takes
 * the transport outcome in fRet and reads the parsed reply from the shared mapResults dictionary.
 * It always builds a fresh FuncResult<LockItemInfo> for the callback.
 */
namespace TALRORO.APILibrary.API
{
    using TALRORO.Common.Util;
    using TALRORO.WindowsPhoneDataEntities.MOD;
    using System;

    /// <summary>
    /// Every request field is fixed at construction, so one instance describes exactly one lock
    /// operation.
    /// </summary>
    public class APIEditLockPathList : APIBase<LockItemInfo>
    {
        private string Action;

        private string ObjPath;

        private string LockType;

        private string LockScope;

        private string Share;

        private string Permission;

        /// <summary>
        /// The timeout is sent as plain decimal text with no escaping, since digits and a minus
        /// sign need none.
        /// </summary>
        private int _timeoutInSec;

        public APIEditLockPathList(string action, string objPath, string lockType, string lockScope, int timeoutInSec, string share, string permission)
        {
            this.Action = action;
            this.ObjPath = objPath;
            this.LockType = lockType;
            this.LockScope = lockScope;
            this.Share = share;
            this.Permission = permission;
            this._timeoutInSec = timeoutInSec;
        }

        public override void SendRequestToServer()
        {
            string baseUrlWithSessionID = this.GetBaseUrlWithSessionID(APIURLsPool.API_LockUnlockFile, false);
            // Uri.EscapeDataString throws ArgumentNullException on null, so all six string
            // arguments must be non-null. For example, an objPath of "/a b" goes out as
            // "%2Fa%20b".
            string query = string.Format("action={0}&objPath={1}&lockType={2}&lockScope={3}&share={4}&perm={5}&timeoutInSec={6}", new object[] { Uri.EscapeDataString(this.Action), Uri.EscapeDataString(this.ObjPath), Uri.EscapeDataString(this.LockType), Uri.EscapeDataString(this.LockScope), Uri.EscapeDataString(this.Share), Uri.EscapeDataString(this.Permission), this._timeoutInSec.ToString() });
            // Unlike the sibling requests, the query is passed as its own argument here rather
            // than being joined onto the URL with "&".
            base.BeginSendRequest(baseUrlWithSessionID, query, null, null, null, "");
        }

        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
            FuncResult<LockItemInfo> result = new FuncResult<LockItemInfo>();
            if (fRet.Result)
            {
                string statusText = "";
                if (this.mapResults.TryGetValue("RETURN_STATUS", out statusText))
                {
                    // int.Parse throws on non-numeric status text. The parsed code is copied into
                    // both the callback result and fRet.
                    result.status = int.Parse(statusText);
                    fRet.status = int.Parse(statusText);
                    // Any non-zero status is a failure. If RETURN_STATUSDESCR is absent,
                    // TryGetValue leaves res null.
                    if (statusText != "0")
                    {
                        result.Result = false;
                        string res = "";
                        this.mapResults.TryGetValue("RETURN_STATUSDESCR", out res);
                        // Code "1" gets the localized not-logged-on text. Codes 21 and 25 to 31
                        // pass the server's own description through, and any other non-zero code
                        // leaves Description unset.
                        if (statusText == "1")
                        {
                            result.Description = DictUtil.GetResource("API.NotLogOn");
                        }
                        else if (statusText == "21")
                        {
                            result.Description = res;
                        }
                        else if (statusText == "25")
                        {
                            result.Description = res;
                        }
                        else if (statusText == "26")
                        {
                            result.Description = res;
                        }
                        else if (statusText == "27")
                        {
                            result.Description = res;
                        }
                        else if (statusText == "28")
                        {
                            result.Description = res;
                        }
                        else if (statusText == "29")
                        {
                            result.Description = res;
                        }
                        else if (statusText == "30")
                        {
                            result.Description = res;
                        }
                        else if (statusText == "31")
                        {
                            result.Description = res;
                        }
                    }
                    else
                    {
                        // Every key below must be present, because the dictionary indexer throws
                        // KeyNotFoundException on a missing one. Key names must match the server
                        // reply character for character.
                        result.Result = true;
                        LockItemInfo lockInfo = new LockItemInfo();
                        lockInfo.ObjName = this.mapResults["RETURN_OBJNAME"];
                        lockInfo.ObjPath = this.mapResults["RETURN_OBJPATH"];
                        lockInfo.ObjOwner = this.mapResults["RETURN_OBJOWNER"];
                        // The lock and expiration timestamps are converted to local time before
                        // they reach the caller.
                        lockInfo.ObjLockTime = StringUtil.StrToDate(this.mapResults["RETURN_OBJLOCKTIME"]).ToLocalTime();
                        lockInfo.ObjExpirationTime = StringUtil.StrToDate(this.mapResults["RETURN_OBJEXPIREATIONTIME"]).ToLocalTime();
                        lockInfo.ObjType = this.mapResults["RETURN_OBJTYPE"];
                        lockInfo.ObjLockedBy = this.mapResults["RETURN_OBJLOCKEDBY"];
                        lockInfo.ObjOwnerName = this.mapResults["RETURN_OBJOWNERNAME"];
                        lockInfo.ObjLockType = this.mapResults["RETURN_OBJLOCKTYPE"];
                        lockInfo.ObjLockScope = this.mapResults["RETURN_OBJLOCKSCROPE"];
                        lockInfo.LockToken = this.mapResults["RETURN_OBJLOCKTOKEN"];
                        result.ObjValue = lockInfo;
                    }
                }
                else
                {
                    // A reply with no RETURN_STATUS is treated as a generic error.
                    result.Result = false;
                    result.Description = DictUtil.GetResource("API.Error");
                }
            }
            else
            {
                // On transport failure the lower layer's description is passed through unchanged.
                result.Description = fRet.Description;
                result.Result = false;
            }
            // The callback is optional. When it is set, it runs exactly once on every path through
            // this method.
            if (this.ActionCallback != null)
            {
                this.ActionCallback.Invoke(result);
            }
        }
    }
}
