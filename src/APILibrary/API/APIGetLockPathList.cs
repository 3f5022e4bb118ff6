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

        public APIGetLockPathList(string parentPath, bool isrecursive = true)
        {
            this.folderPath = parentPath;
            this.isRecursive = isrecursive;
        }

        public override void SendRequestToServer()
        {
            string urlData = base.GetBaseUrlWithSessionID(APIURLsPool.API_GetLockPathList,false);
            string strParams = string.Format("parentPath={0}&isRecursive={1}", Uri.EscapeDataString(this.folderPath), this.isRecursive.ToString());
            base.BeginSendRequest(urlData + "&" + strParams, "", null, null, null, "");
        }

        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
            FuncResult<List<LockItemInfo>> fres = new FuncResult<List<LockItemInfo>>();
            if (fRet.Result)
            {
                string str = "";
                if (this.mapResults.TryGetValue("RETURN_STATUS", out str))
                {
                    fres.status = int.Parse(str);
                    fRet.status = int.Parse(str);
                    if (str != "0")
                    {
                        fres.Result = false;
                        if (str == "1")
                        {
                            fres.Description = DictUtil.GetResource("API.NotLogOn");
                        }
                        else if (str == "2")
                        {
                            fres.Description = "Failed";
                        }
                        else if (str == "30")
                        {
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

        protected override void GetValueFromServer(FuncResult<List<LockItemInfo>> fres)
        {
            base.GetValueFromServer(fres);
            int num = 0;
            string key = "RETURN_OBJNAME_NUM";
            if (this.mapResults.ContainsKey(key))
            {
                num = TALRORO.Common.Util.StringUtil.StrToInt(this.mapResults[key], 0);
            }
            string str2 = "";
            List<LockItemInfo> list = new List<LockItemInfo>();
            for (int i = 0; i <= num; i++)
            {
                if (i == 0)
                {
                    str2 = "";
                }
                else
                {
                    str2 = "_" + i.ToString();
                }
                string str3;
                if (this.mapResults.TryGetValue("RETURN_OBJPATH" + str2, out str3))
                {
                    LockItemInfo item = new LockItemInfo();
                    try
                    {
                        item.ObjName =this.mapResults["RETURN_OBJNAME" + str2];
                        item.ObjPath = this.mapResults["RETURN_OBJPATH" + str2];
                        if (!item.ObjPath.EndsWith(item.ObjName, StringComparison.OrdinalIgnoreCase))
                        {
                            item.ObjPath = item.ObjPath + (item.ObjPath.EndsWith(@"\", StringComparison.OrdinalIgnoreCase) ? "" : @"\") + item.ObjName;
                        }
                        item.ObjOwner =this.mapResults["RETURN_OBJOWNER" + str2];
                        item.ObjLockTime = StringUtil.StrToDate(this.mapResults["RETURN_OBJLOCKTIME" + str2]).ToLocalTime();
                        item.ObjExpirationTime = StringUtil.StrToDate(this.mapResults["RETURN_OBJEXPIREATIONTIME" + str2]).ToLocalTime();
                        item.ObjType = this.mapResults["RETURN_OBJTYPE" + str2];
                        item.ObjLockedBy = this.mapResults["RETURN_OBJLOCKEDBY" + str2];
                        item.ObjOwnerName = this.mapResults["RETURN_OBJOWNERNAME" + str2];
                        item.ObjLockType = this.mapResults["RETURN_OBJLOCKTYPE" + str2];
                        item.ObjLockScope = this.mapResults["RETURN_OBJLOCKSCROPE" + str2];
                        

                    }
                    catch (Exception ex)
                    {
                        LogUtil.LogError(ex);
                    }
                    finally
                    {
                        list.Add(item);
                    }
                }
            }
            fres.ObjValue = list;
        }
    }
}
