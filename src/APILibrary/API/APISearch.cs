/*
 * Asks the server for items matching a name under a parent path and converts the flat key/value
 * reply into a list of ObjItemBase. SendRequestToServer escapes both arguments into the URL.
 * EndRequestToServer reads RETURN_STATUS from mapResults and, on status 0, walks numbered key
 * groups to build one item per result. The list, or a failure description, is handed to
 * ActionCallback if one is set.
 */
using System;
using System.Collections.Generic;
using TALRORO.Common.Util;
using TALRORO.WindowsPhoneDataEntities.MOD;

namespace TALRORO.APILibrary.API
{
    public class APISearch : APIBase< List<ObjItemBase> >
    {
        /// <summary>
        /// Also used after the reply arrives, to drop results that are the parent folder itself.
        /// </summary>
        private string ParentPath;
        private string ObjName;
        public APISearch(string parentPath, string objName)
        {
            ParentPath = parentPath;
            ObjName = objName;
        }

        public override void SendRequestToServer()
        {
            string strUrl = GetBaseUrlWithSessionID(APIURLsPool.API_Search) + "&";
            string strUrlPara = string.Format(
                "parentPath={0}&objName={1}"
                , System.Uri.EscapeDataString(this.ParentPath)
                , System.Uri.EscapeDataString(this.ObjName)
                );
            BeginSendRequest(strUrl + strUrlPara, "", null, null, null);
        }

        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
            FuncResult<List<ObjItemBase>> fres = new FuncResult<List<ObjItemBase>>();
            List<ObjItemBase> cts = null;

            if (fRet.Result)
            {
                string strStatus = "";
                if (mapResults.TryGetValue("RETURN_STATUS", out strStatus))
                {
                    fres.status = int.Parse(strStatus);
                    fRet.status = int.Parse(strStatus);
                    // Only codes 1 and 3 get a message; any other non-zero code returns Result
                    // false with no Description assigned.
                    if (strStatus != "0")
                    {
                        fres.Result = false;
                        if (strStatus == "1")
                        {
                            fres.Description = DictUtil.GetResource("API.NotLogOn");
                        }
                        else if (strStatus == "3")
                        {
                            fres.Description = DictUtil.GetResource("API.FolderList_NullParent");
                        }
                    }
                    else
                    {
                        int objNameNum = 0;
                        string strPostfix= "RETURN_OBJNAME_NUM";
                        // Without RETURN_OBJNAME_NUM the count stays 0, and the loop still reads
                        // the single unsuffixed entry.
                        if (mapResults.ContainsKey(strPostfix))
                        {
                            objNameNum = StringUtil.StrToInt(mapResults[strPostfix], 0);
                        }

                        string strNumStr = "";

                        cts = new List<ObjItemBase>();
                        string objNamePre = "RETURN_";
                        // The bound is inclusive, so a count of N reads N + 1 groups. With a count
                        // of 2 the keys read are RETURN_OBJPATH, RETURN_OBJPATH_1 and
                        // RETURN_OBJPATH_2: the first group has no suffix, and later ones get an
                        // underscore and the index.
                        for (int iPos = 0; iPos <= objNameNum; ++iPos)
                        {
                            if (iPos == 0)
                            {
                                strNumStr = "";
                            }
                            else
                            {
                                strNumStr = "_" + iPos.ToString();
                            }

                            string objPathTemp = mapResults[objNamePre + "OBJPATH" + strNumStr];

                            // Skips empty paths and any path equal to ParentPath, with or without
                            // a trailing backslash, so the parent folder does not appear among its
                            // own results.
                            if (objPathTemp != "" 
                                && objPathTemp.CompareTo(ParentPath) != 0
                                && objPathTemp.CompareTo(ParentPath + "\\") != 0)
                            {
                                ObjItemBase temp = new ObjItemBase();
                                temp.ObjID = StringUtil.StrToLong(mapResults[objNamePre + "OBJID" + strNumStr], 0);
                                temp.ObjName = mapResults[objNamePre + "OBJNAME" + strNumStr];
                                temp.ObjPath = objPathTemp;
                                temp.ObjType = StringUtil.StrToInt(mapResults[objNamePre + "OBJTYPE" + strNumStr], 0);
                                temp.ObjSize = StringUtil.StrToLong(mapResults[objNamePre + "OBJSIZE" + strNumStr], 0);
                                temp.SubFilesCount = StringUtil.StrToInt(mapResults[objNamePre + "SUBFILESCOUNT" + strNumStr], 0);
                                temp.SubFolderCount = StringUtil.StrToInt(mapResults[objNamePre + "SUBFOLDERSCOUNT" + strNumStr], 0);
                                // Times are parsed by StringUtil.StrToDate and converted to the
                                // local time zone.
                                temp.ModifyTime = StringUtil.StrToDate(mapResults[objNamePre + "MODIFYTIME" + strNumStr]).ToLocalTime();
                                temp.ShareID = StringUtil.StrToLong(mapResults[objNamePre + "SHAREID" + strNumStr], 0);
                                temp.Permission = StringUtil.StrToInt(mapResults[objNamePre + "PERMISSIONID" + strNumStr], 0);
                                // A null MD5 value is stored as an empty string.
                                temp.Md5Code = mapResults[objNamePre + "MD5CODE" + strNumStr] ?? "";
                                temp.CreatorID = StringUtil.StrToLong(mapResults[objNamePre + "CREATEID" + strNumStr], 0);
                                temp.CreateTime = StringUtil.StrToDate(mapResults[objNamePre + "CREATETIME" + strNumStr]).ToLocalTime();

                                cts.Add(temp);
                            }
                        }
                        // Status 0 with no items kept still succeeds, with an empty list.
                        fres.Result = true;
                        fres.ObjValue = cts;
                    }
                }
                else
                {
                    // A reply lacking RETURN_STATUS gets the unknown-server-error text rather than
                    // fRet's own description.
                    fres.Result = false;
                    fres.Description = DictUtil.GetResource("API.ServerUnknowError");
                }
            }
            else
            {
                fres.Description = fRet.Description;
                fres.Result = false;
            }
            if (ActionCallback != null)
            {
                ActionCallback(fres);
            }
        }
    }
}
