/*
 * Builds the query for one folder request and turns the server's reply into a FuncResult<bool>.
 * The constructor only stores the item and the name. SendRequestToServer then either creates a
 * subfolder, when a name is given, or sends the item's own path, name, description and caption,
 * and hands the URL to BeginSendRequest. EndRequestToServer later reads RETURN_STATUS from
 * mapResults, maps each code to a localized message, and passes the result to ActionCallback if
 * one is set.
 */
using TALRORO.Common.Util;
using TALRORO.WindowsPhoneDataEntities.MOD;
using System;

namespace TALRORO.APILibrary.API
{
    public class APINewEditFolder : APIBase<bool>
    {
        /// <summary>
        /// Supplies the path and, in edit mode, the name, description and caption; it is read only
        /// when the request is built, so changes made to it before SendRequestToServer are sent.
        /// </summary>
        private ObjItemBase editObj;
        /// <summary>
        /// A null or empty value selects edit mode; any other value is the name of a subfolder to
        /// create under editObj.ObjPath.
        /// </summary>
        private string subName;

        public APINewEditFolder(ObjItemBase obj, string subFolderName)
        {
            editObj = obj;
            subName = subFolderName;
        }

        public override void SendRequestToServer()
        {
            string strUrl = GetBaseUrlWithSessionID(APIURLsPool.API_NewEditFolder) + "&";
            string strUrlPara;

            if (!string.IsNullOrEmpty(subName))
            {
                // Joins path and name with exactly one backslash. A path that already ends in a
                // backslash plus "A" gives path + "A", and a path without one gives path + "\" +
                // "A", so both forms yield the same folderPath.
                if (editObj.ObjPath.EndsWith("\\"))
                {
                    strUrlPara = string.Format(
                        "folderPath={0}"
                        , UriUtil.EscapeDataString(editObj.ObjPath + subName)
                     );
                }
                else {
                    strUrlPara = string.Format(
                        "folderPath={0}"
                        , UriUtil.EscapeDataString(editObj.ObjPath + "\\" + subName)
                     );
                }
            }
            else {
                // Edit mode sends the item's current path plus its ObjName as newFolderName, so
                // the target name comes from the object, not from a separate argument.
                strUrlPara = string.Format(
                    "folderPath={0}&newFolderName={1}"
                    , UriUtil.EscapeDataString(editObj.ObjPath)
                    , UriUtil.EscapeDataString(editObj.ObjName)
                 );
            }
           
            // Only null is skipped; an empty description or caption is still sent, as an empty
            // parameter value.
            if (editObj.ObjDescr != null)
            {
                strUrlPara += "&folderDescr=" + UriUtil.EscapeDataString(editObj.ObjDescr);
            }
            if (editObj.ObjCaption != null)
            {
                strUrlPara += "&folderCaption=" + UriUtil.EscapeDataString(editObj.ObjCaption);
            }
            // All parameters travel in the URL; the remaining arguments to BeginSendRequest are
            // left empty or null.
            BeginSendRequest(strUrl + strUrlPara, "", null, null, null);
        }

        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
            FuncResult<bool> fres = new FuncResult<bool>();
            // When fRet.Result is false the request itself failed, so its Description is forwarded
            // unchanged.
            if (fRet.Result)
            {
                string strStatus = "";
                if (mapResults.TryGetValue("RETURN_STATUS", out strStatus))
                {
                    // The parsed code is written both to the returned result and to the incoming
                    // fRet; a non-numeric status makes int.Parse throw before any callback runs.
                    fres.status = int.Parse(strStatus);
                    fRet.status = int.Parse(strStatus);
                    if (strStatus == "0")//Success
                    {
                        fres.Result = true;
                        fres.Description = DictUtil.GetResource("API.Successful");
                    }
                    else
                    {
                        fres.Result = false;
                        if (strStatus == "1")
                        {
                            fres.Description = DictUtil.GetResource("API.NotLogOn");
                        }
                        else if (strStatus == "2")
                        {
                            fres.Description = DictUtil.GetResource("API.EditFolder_Parent");
                        }
                        else if (strStatus == "3")
                        {
                            fres.Description = DictUtil.GetResource("API.EditFolder_CreatFailed");
                        }
                        else if (strStatus == "4")
                        {
                            fres.Description = DictUtil.GetResource("API.EditFolder_NameIssue");
                        }
                        else if (strStatus == "5")
                        {
                            fres.Description = DictUtil.GetResource("API.EditFolder_ItHaveFile");
                        }
                        else if (strStatus == "7")
                        {
                            fres.Description = DictUtil.GetResource("API.Permission");
                        }
                        else if (strStatus == "8")
                        {
                            fres.Description = DictUtil.GetResource("API.Permission");
                        }
                        else if (strStatus == "9")
                        {
                            fres.Description = DictUtil.GetResource("API.Edit_UpdataFailed");
                        }
                        else if (strStatus == "10")
                        {
                            fres.Description = DictUtil.GetResource("API.NoSpace");
                        }
                        else if (strStatus == "11")
                        {
                            fres.Description = DictUtil.GetResource("API.EditFolder_Duplicate");
                        }
                        else
                        {
                            fres.Description = DictUtil.GetResource("API.Error");
                        }
                    }
                }
                else
                {
                    // A reply without RETURN_STATUS is reported as a failure that reuses fRet's
                    // description.
                    fres.Description = fRet.Description;
                    fres.Result = false;
                }
            }
            else
            {
                fres.Description = fRet.Description;
                fres.Result = false;
            }

            // With no callback set, the result is built and then dropped.
            if (ActionCallback != null)
            {
                ActionCallback(fres);
            }
        }
    }
}
