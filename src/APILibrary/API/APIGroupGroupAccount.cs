/*
 * Fetches the group account's totals and usage from the server as a GroupAccount.
 * SendRequestToServer sends an empty parameter string to the group-account URL, which carries the
 * session ID. Once the reply is parsed, GetValueFromServer runs the base version and then copies
 * nine RETURN_ fields from mapResults into a new GroupAccount.
 */
using DataEntitiesForWPF.MOD;
using TALRORO.Common;
using TALRORO.Common.Util;
using TALRORO.WindowsPhoneDataEntities.MOD;

namespace TALRORO.APILibrary.API
{
    /// <summary>
    /// 获取群账户
    /// </summary>
    public class APIGroupGroupAccount : APIBase<GroupAccount>
    {
        public override void SendRequestToServer()
        {
            //给服务器发送请求
            string serverUrl = GetBaseUrlWithSessionID(APIURLsPool.API_Group_Account, true);

            // No parameters are sent, so the session-bearing URL is the only information in the
            // request.
            string paramsbuf = "";

            BeginSendRequest(serverUrl, paramsbuf, null, null, null);
        }

        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
            endRequestToServer(fRet);
        }

        protected override void GetValueFromServer(FuncResult<GroupAccount> fres)
        {
            base.GetValueFromServer(fres);


            GroupAccount groupaccount = new GroupAccount();
            // Every field is read by direct indexing rather than TryGetValue, so this code expects
            // all nine keys in the reply, and 0 is the fallback given to each parse.
            groupaccount.GroupOwnerID = StringUtil.StrToLong(mapResults["RETURN_GROUPCREATOR"], 0);
            groupaccount.TotalDownloadBytes = StringUtil.StrToLong(mapResults["RETURN_TOTALDOWNLOAD"], 0);
            groupaccount.UsedDownloadBytes = StringUtil.StrToLong(mapResults["RETURN_USEDDOWNLOAD"], 0);
            // UserCount and TotalUserLicense are parsed as int, and the byte and space figures as
            // long.
            groupaccount.UserCount = StringUtil.StrToInt(mapResults["RETURN_USERCOUNT"], 0);
            groupaccount.TotalSpace = StringUtil.StrToLong(mapResults["RETURN_TOTALSPACE"], 0);
            groupaccount.UsedSpace = StringUtil.StrToLong(mapResults["RETURN_USEDSPACE"], 0);
            groupaccount.FileSpace = StringUtil.StrToLong(mapResults["RETURN_FILESPACE"], 0);
            groupaccount.MessageSpace = StringUtil.StrToLong(mapResults["RETURN_MSGSPACE"], 0);
            groupaccount.TotalUserLicense = StringUtil.StrToInt(mapResults["RETURN_TOTALUSERLICENSES"], 0);


            fres.ObjValue = groupaccount;
        }
    }
}
