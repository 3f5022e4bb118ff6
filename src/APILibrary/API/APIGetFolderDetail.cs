/*
 * Requests the details of a single folder by path and turns the RETURN_* values of the reply into
 * one ObjItemBase. SendRequestToServer sends the escaped path as a query parameter with an empty
 * body. EndRequestToServer maps non-zero status codes to localized messages, builds the folder
 * item on "0", and passes the result to ActionCallback.
 */
namespace TALRORO.APILibrary.API
{
    using TALRORO.WindowsPhoneDataEntities.MOD;
    using TALRORO.Common;
    using TALRORO.Common.Util;
    using System;

    public class APIGetFolderDetail : APIBase<TALRORO.WindowsPhoneDataEntities.MOD.ObjItemBase>
    {
        private string FolderPath;

        public APIGetFolderDetail(string Path)
        {
            this.FolderPath = Path;
        }

        public override void SendRequestToServer()
        {
            string url = base.GetBaseUrlWithSessionID(APIURLsPool.API_GetFolderDetail, false);
            // This class uses Uri.EscapeDataString directly, where the other requests use UriUtil.
            string query = string.Format("folderPath={0}", Uri.EscapeDataString(this.FolderPath));
            base.BeginSendRequest(url + "&" + query, "", null, null, null, "");
        }

        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
            FuncResult<ObjItemBase> fres = new FuncResult<ObjItemBase>();
            if (fRet.Result)
            {
                string statusText = "";
                if (this.mapResults.TryGetValue("RETURN_STATUS", out statusText))
                {
                    // The parsed status goes into both fres and fRet; int.Parse throws on text
                    // that is not a number.
                    fres.status = int.Parse(statusText);
                    fRet.status = int.Parse(statusText);
                    // Codes other than 1, 2, 4, 5 and 7 leave Description empty while still
                    // reporting failure.
                    if (statusText != "0")
                    {
                        fres.Result = false;
                        if (statusText == "1")
                        {
                            fres.Description = DictUtil.GetResource("API.NotLogOn");
                        }
                        else if (statusText == "2")
                        {
                            fres.Description = DictUtil.GetResource("API.Folder_NotFind");
                        }
                        else if (statusText == "4")
                        {
                            fres.Description = DictUtil.GetResource("API.Folder_Denied");
                        }
                        else if (statusText == "5")
                        {
                            fres.Description = DictUtil.GetResource("API.Folder_LoadFailed");
                        }
                        else if (statusText == "7")
                        {
                            fres.Description = DictUtil.GetResource("API.Folder_NullInfo");
                        }
                    }
                    else
                    {
                        // Each RETURN_* key is read with the indexer, so the success path expects
                        // the reply to contain all of them.
                        ObjItemBase folder = new ObjItemBase();
                        folder.ObjID = StringUtil.StrToLong(this.mapResults["RETURN_FOLDERID"], 0L);
                        folder.CustomerID = StringUtil.StrToLong(this.mapResults["RETURN_CUSTOMERID"], 0L);
                        // Uid takes the folder's customer ID from the reply, while
                        // APIGetFileFolderList uses the logged-on customer.
                        folder.Uid = folder.CustomerID;
                        folder.ObjName = this.mapResults["RETURN_FOLDERNAME"];
                        folder.ObjCaption = this.mapResults["RETURN_FOLDERCAPTION"];
                        folder.ObjDescr = this.mapResults["RETURN_FOLDERDESCR"];
                        // The reply times are parsed with StrToDate and then converted to local
                        // time.
                        folder.CreateTime = StringUtil.StrToDate(this.mapResults["RETURN_CREATETIME"]).ToLocalTime();
                        folder.ModifyTime = StringUtil.StrToDate(this.mapResults["RETURN_MODIFYTIME"]).ToLocalTime();
                        folder.ObjSize = StringUtil.StrToLong(this.mapResults["RETURN_FOLDERSIZE"], 0L);
                        // ParentID is the hash of the parent path string, the same scheme
                        // APIGetFileFolderList uses, so items from both sources can be matched by
                        // it.
                        folder.ParentID = FileSystemUtil.GetParnetFolderPath(this.FolderPath).GetHashCode();
                        // The requested path is stored as it was given, not a path taken from the
                        // reply.
                        folder.ObjPath = this.FolderPath;
                        // ObjType 0 marks the item as a folder, since this request only returns
                        // folders.
                        folder.ObjType = 0;
                        folder.CreatorID = StringUtil.StrToLong(this.mapResults["RETURN_CREATORID"], 0L);
                        folder.SubFilesCount = StringUtil.StrToInt(this.mapResults["RETURN_SUBFILESCOUNT"], 0);
                        folder.SubFolderCount = StringUtil.StrToInt(this.mapResults["RETURN_SUBFOLDERSCOUNT"], 0);
                        fres.Result = true;
                        fres.ObjValue = folder;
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
    }
}
