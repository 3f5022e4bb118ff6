/*
 * Lists the locked items under a folder, optionally recursively, as LockItemInfo entries.
 * SendRequestToServer puts the path and the recursion flag in the URL query. EndRequestToServer
 * maps the status code, and on "0" GetValueFromServer reads the numbered RETURN_* keys into a
 * list. The result always reaches ActionCallback when one is set.
 */
namespace TALRORO.APILibrary.API
{
    using TALRORO.WindowsPhoneDataEntities.MOD;
    using TALRORO.Common;
    using TALRORO.Common.Util;
    using System;
    using System.Collections.Generic;

    public class APIGetLockPathList : APIBase<List<LockItemInfo>>
    {
        private string folderPath;
        private bool isRecursive;

        /// <summary>
        /// Recursion is on unless the caller turns it off.
        /// </summary>
        public APIGetLockPathList(string parentPath, bool isrecursive = true)
        {
            this.folderPath = parentPath;
            this.isRecursive = isrecursive;
        }

        public override void SendRequestToServer()
        {
            string urlData = base.GetBaseUrlWithSessionID(APIURLsPool.API_GetLockPathList,false);
            // bool.ToString sends the flag as "True" or "False".
            string strParams = string.Format("parentPath={0}&isRecursive={1}", Uri.EscapeDataString(this.folderPath), this.isRecursive.ToString());
            base.BeginSendRequest(urlData + "&" + strParams, "", null, null, null, "");
        }

        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
            FuncResult<List<LockItemInfo>> fres = new FuncResult<List<LockItemInfo>>();
            if (fRet.Result)
            {
                string statusText = "";
                if (this.mapResults.TryGetValue("RETURN_STATUS", out statusText))
                {
                    // int.Parse throws on a non-numeric status.
                    fres.status = int.Parse(statusText);
                    fRet.status = int.Parse(statusText);
                    if (statusText != "0")
                    {
                        fres.Result = false;
                        if (statusText == "1")
                        {
                            fres.Description = DictUtil.GetResource("API.NotLogOn");
                        }
                        else if (statusText == "2")
                        {
                            fres.Description = "Failed";
                        }
                        else if (statusText == "30")
                        {
                            // Status "30" means nothing is locked and is still reported as a
                            // failure, not as an empty list.
                            fres.Description = "No file was Locked";
                        }
                    }
                    else
                    {
                        this.GetValueFromServer(fres);
                    }
                }
                else
                {
                    fres.Result = false;
                    fres.Description = DictUtil.GetResource("API.Error");
                }
            }
            else
            {
                fres.Description = fRet.Description;
                fres.Result = false;
            }
            if (base.ActionCallback != null)
            {
                base.ActionCallback(fres);
            }
        }

        /// <summary>
        /// Uses the same numbering as the folder listing: unsuffixed keys for the first item, then
        /// "_1" up to the count from RETURN_OBJNAME_NUM. With a count of 1, the suffixes "" and
        /// "_1" are read.
        /// </summary>
        protected override void GetValueFromServer(FuncResult<List<LockItemInfo>> fres)
        {
            base.GetValueFromServer(fres);
            int count = 0;
            string key = "RETURN_OBJNAME_NUM";
            if (this.mapResults.ContainsKey(key))
            {
                count = TALRORO.Common.Util.StringUtil.StrToInt(this.mapResults[key], 0);
            }
            string keySuffix = "";
            List<LockItemInfo> list = new List<LockItemInfo>();
            for (int i = 0; i <= count; i++)
            {
                if (i == 0)
                {
                    keySuffix = "";
                }
                else
                {
                    keySuffix = "_" + i.ToString();
                }
                string objPath;
                // Only the presence of a path decides whether an entry exists; unlike the folder
                // listing, no parent or empty-path filter applies.
                if (this.mapResults.TryGetValue("RETURN_OBJPATH" + keySuffix, out objPath))
                {
                    LockItemInfo item = new LockItemInfo();
                    try
                    {
                        item.ObjName =this.mapResults["RETURN_OBJNAME" + keySuffix];
                        item.ObjPath = this.mapResults["RETURN_OBJPATH" + keySuffix];
                        // A path that does not already end with the name (compared ignoring case)
                        // gets the name appended, adding a backslash only when needed, so "\A"
                        // with "b.txt" becomes "\A\b.txt".
                        if (!item.ObjPath.EndsWith(item.ObjName, StringComparison.OrdinalIgnoreCase))
                        {
                            item.ObjPath = item.ObjPath + (item.ObjPath.EndsWith(@"\", StringComparison.OrdinalIgnoreCase) ? "" : @"\") + item.ObjName;
                        }
                        item.ObjOwner =this.mapResults["RETURN_OBJOWNER" + keySuffix];
                        // Lock and expiry times are parsed and then converted to local time.
                        item.ObjLockTime = StringUtil.StrToDate(this.mapResults["RETURN_OBJLOCKTIME" + keySuffix]).ToLocalTime();
                        item.ObjExpirationTime = StringUtil.StrToDate(this.mapResults["RETURN_OBJEXPIREATIONTIME" + keySuffix]).ToLocalTime();
                        item.ObjType = this.mapResults["RETURN_OBJTYPE" + keySuffix];
                        item.ObjLockedBy = this.mapResults["RETURN_OBJLOCKEDBY" + keySuffix];
                        item.ObjOwnerName = this.mapResults["RETURN_OBJOWNERNAME" + keySuffix];
                        item.ObjLockType = this.mapResults["RETURN_OBJLOCKTYPE" + keySuffix];
                        // The key names here must match the reply's spelling exactly, including
                        // RETURN_OBJEXPIREATIONTIME and RETURN_OBJLOCKSCROPE.
                        item.ObjLockScope = this.mapResults["RETURN_OBJLOCKSCROPE" + keySuffix];
                        

                    }
                    catch (Exception ex)
                    {
                        // The error is logged and the loop goes on with the next suffix.
                        LogUtil.LogError(ex);
                    }
                    finally
                    {
                        // The item is added even after an exception, so fields after the failing
                        // key keep their defaults.
                        list.Add(item);
                    }
                }
            }
            fres.ObjValue = list;
        }
    }
}
