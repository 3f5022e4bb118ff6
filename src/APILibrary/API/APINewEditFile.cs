/*
 * Renames a file or edits its description and caption, sending the current path, the new name and
 * the metadata as URL query parameters. EndRequestToServer maps the status code to a localized
 * success or error message and passes a bool result to ActionCallback.
 */
namespace TALRORO.APILibrary.API
{
    using TALRORO.Common;
    using TALRORO.Common.Util;
    using TALRORO.WindowsPhoneDataEntities.MOD;
    using System;

    public class APINewEditFile : APIBase<bool>
    {
        private ObjItemBase editObj;
        private string NewName;
        /// <summary>
        /// Sent as text; the default is "true".
        /// </summary>
        private string sOverwrite;

        public APINewEditFile(ObjItemBase obj, string Name, string overwrite = "true")
        {
            this.editObj = obj;
            this.NewName = Name;
            this.sOverwrite = overwrite;
        }

        public override void SendRequestToServer()
        {
            string str = base.GetBaseUrlWithSessionID(APIURLsPool.API_NewEditFile, false);
            // Path and name use Uri.EscapeDataString, while description and caption use UriUtil.
            // The modify time is converted to UTC before formatting, and createtime is always sent
            // empty.
            string str2 = string.Format("filePath={0}&fileName={1}&fileDescr={2}&fileCaption={3}&modifytime={4}&createtime={5}&overwrite={6}", new object[] { Uri.EscapeDataString(this.editObj.ObjPath), Uri.EscapeDataString(this.NewName), UriUtil.EscapeDataString(this.editObj.ObjDescr), UriUtil.EscapeDataString(this.editObj.ObjCaption),
            StringUtil.DateToStringUSFormat(this.editObj.ModifyTime.ToUniversalTime()),
            "", this.sOverwrite});
            base.BeginSendRequest(str + "&" + str2, "", null, null, null, "");
        }

        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
            FuncResult<bool> fres = new FuncResult<bool>();
            if (fRet.Result)
            {
                string statusText = "";
                if (this.mapResults.TryGetValue("RETURN_STATUS", out statusText))
                {
                    // The status is recorded in both fres and fRet; int.Parse throws on
                    // non-numeric text.
                    fres.status = int.Parse(statusText);
                    fRet.status = int.Parse(statusText);
                    if (statusText != "0")
                    {
                        fres.Result = false;
                        if (statusText == "4")
                        {
                            fres.Description = DictUtil.GetResource("API.File_NotFind");
                        }
                        else if (statusText == "8")
                        {
                            fres.Description = DictUtil.GetResource("API.Permission");
                        }
                        else if (statusText == "11")
                        {
                            fres.Description = DictUtil.GetResource("API.EditFile_Duplicate");
                        }
                        else if (statusText == "9")
                        {
                            fres.Description = DictUtil.GetResource("API.Edit_UpdataFailed");
                        }
                        else
                        {
                            fres.Description = DictUtil.GetResource("API.Error");
                        }
                    }
                    else
                    {
                        fres.Result = true;
                        fres.Description = DictUtil.GetResource("API.Successful");
                    }
                }
                else
                {
                    // With no RETURN_STATUS in the reply, the transport's description is passed on
                    // instead of a resource string.
                    fres.Description = fRet.Description;
                    fres.Result = false;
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
