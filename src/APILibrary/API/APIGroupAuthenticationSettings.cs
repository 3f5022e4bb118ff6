/*
 * Reads a group's authentication settings: default quotas, whether users are auto-created,
 * credential caching and a user filter. The response passes through the inherited
 * endRequestToServer, and GetValueFromServer builds the AuthenticationSetting from the returned
 * fields.
 */
using TALRORO.Common.Util;
using TALRORO.WindowsPhoneDataEntities.MOD;

namespace TALRORO.APILibrary.API
{
    public class APIGroupAuthenticationSettings : APIBase<AuthenticationSetting>
    {

        public override void SendRequestToServer()
        {
            string url = GetBaseUrlWithSessionID(APIURLsPool.API_Group_AuthenticationSettings);
            string paramter = "";
            BeginSendRequest(url, paramter);
        }

        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
            endRequestToServer(fRet);
        }


        protected override void GetValueFromServer(FuncResult<AuthenticationSetting> fres)
        {
            base.GetValueFromServer(fres);
            AuthenticationSetting setting = new AuthenticationSetting();
            setting.DefaultMaxSpace = StringUtil.StrToLong(mapResults["RETURN_DEFAULTMAXSPACE"],0);
            // The download default falls back to four times the space default; for example, a
            // space default of 1000 gives 4000 when the download value can't be read.
            setting.DefaultMaxDownloadBytes = StringUtil.StrToLong(mapResults["RETURN_DEFAULTMAXDOWNLOADBYTES"], setting.DefaultMaxSpace * 4);
            // Only a value of exactly 1 turns these flags on; 0, 2 or unreadable text leave them
            // off.
            setting.AutoCreateUser = StringUtil.StrToInt(mapResults["RETURN_AUTOCREATEUSER"], 0) == 1 ? true : false;
            setting.CacheCredential = StringUtil.StrToInt(mapResults["RETURN_CACHECREDENTIAL"], 0) == 1 ? true : false;
            setting.FilterType = StringUtil.StrToInt(mapResults["RETURN_FILTERTYPE"], 0);
            setting.Filter = mapResults["RETURN_FILTER"];
            fres.ObjValue = setting;
        }

    }
}
