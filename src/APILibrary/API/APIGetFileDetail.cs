/*
 * Fetches one file's details from the server by its path and turns the reply into an ObjItemBase.
 * The constructor stores the path. SendRequestToServer builds the session URL with the escaped
 * path as a query parameter and hands it to the base class. EndRequestToServer reads the reply's
 * RETURN_ fields from mapResults and builds a FuncResult, which reaches ActionCallback, when one
 * is set, whether the request succeeded or failed.
 */
namespace TALRORO.APILibrary.API
{
    using TALRORO.Common;
    using TALRORO.Common.Util;
    using TALRORO.WindowsPhoneDataEntities.MOD;
    using System;

    public class APIGetFileDetail : APIBase<ObjItemBase>
    {
        private string FilePath;

        public APIGetFileDetail(string Path)
        {
            this.FilePath = Path;
        }

        public override void SendRequestToServer()
        {
            string url = base.GetBaseUrlWithSessionID(APIURLsPool.API_GetFileDetail, false, "");
            // EscapeDataString keeps spaces, slashes and ampersands in the path from breaking the
            // query, so "a b/c" is sent as "a%20b%2Fc".
            string query = string.Format("filePath={0}", Uri.EscapeDataString(this.FilePath));
            base.BeginSendRequest(url + "&" + query, "", null, null, null, "");
        }

        protected override void EndRequestToServer(TALRORO.WindowsPhoneDataEntities.MOD.FuncResult<bool> fRet)
        {
            FuncResult<ObjItemBase> result = new FuncResult<ObjItemBase>();
            // When the request itself failed, parsing is skipped and fRet's description is passed
            // on.
            if (fRet.Result)
            {
                string statusText = "";
                if (this.mapResults.TryGetValue("RETURN_STATUS", out statusText))
                {
                    // int.Parse throws on a non-numeric status, and both results carry the same
                    // number.
                    result.status = int.Parse(statusText);
                    fRet.status = int.Parse(statusText);
                    // Any status other than "0" fails, but only 1, 2, 4 and 5 get a description,
                    // so "3" leaves Description unset.
                    if (statusText != "0")
                    {
                        result.Result = false;
                        if (statusText == "1")
                        {
                            result.Description = DictUtil.GetResource("API.NotLogOn");
                        }
                        else if (statusText == "2")
                        {
                            result.Description = DictUtil.GetResource("API.File_NotFind");
                        }
                        else if (statusText == "4")
                        {
                            result.Description = DictUtil.GetResource("API.File_Denied");
                        }
                        else if (statusText == "5")
                        {
                            result.Description = DictUtil.GetResource("API.File_LoadFailed");
                        }
                    }
                    else
                    {
                        ObjItemBase base1 = new ObjItemBase();
                        // Numeric fields fall back to 0 when their text can't be parsed as a long.
                        base1.ObjID = StringUtil.StrToLong(this.mapResults["RETURN_FILEID"], 0L);
                        base1.CustomerID = StringUtil.StrToLong(this.mapResults["RETURN_CUSTOMERID"], 0L);
                        base1.Uid = base1.CustomerID;
                        base1.ObjName = this.mapResults["RETURN_FILENAME"];
                        base1.ObjCaption = this.mapResults["RETURN_FILECAPTION"];
                        base1.ObjDescr = this.mapResults["RETURN_FILEDESCR"];
                        // Server times are converted to local time.
                        base1.CreateTime = StringUtil.StrToDate(this.mapResults["RETURN_CREATETIME"]).ToLocalTime();
                        base1.ModifyTime = StringUtil.StrToDate(this.mapResults["RETURN_MODIFYTIME"]).ToLocalTime();
                        base1.ObjSize = StringUtil.StrToLong(this.mapResults["RETURN_FILESIZE"], 0L);
                        // ObjPath is the requested path, not a field of the reply.
                        base1.ObjPath = this.FilePath;
                        // ParentID is the hash code of the parent folder's path, so files in the
                        // same folder share it.
                        base1.ParentID = FileSystemUtil.GetParnetFolderPath(this.FilePath).GetHashCode();
                        base1.ObjType = 1;
                        base1.PhotoWidth = StringUtil.StrToLong(this.mapResults["RETURN_PHOTOWIDTH"], 0L);
                        base1.PhotoHeight = StringUtil.StrToLong(this.mapResults["RETURN_PHOTOHEIGHT"], 0L);
                        base1.CreatorID = StringUtil.StrToLong(this.mapResults["RETURN_CREATORID"], 0L);
                        base1.Md5Code = this.mapResults["RETURN_MD5CODE"];
                        result.Result = true;
                        result.ObjValue = base1;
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
                result.Description = fRet.Description;
                result.Result = false;
            }
            // Copying the callback to a local means the null test and the call use the same
            // delegate.
            Action<FuncResult<ObjItemBase>> actionCallback = this.ActionCallback;
            if (actionCallback != null)
            {
                actionCallback(result);
            }
        }
    }
}
