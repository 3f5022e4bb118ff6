/*
 * Removes a member, identified by email, from the caller's group account and reports success as a
 * bool. The reallydelete=true flag is always sent, and ObjValue mirrors fres.Result after the
 * inherited handler runs.
 */
using TALRORO.Common.Util;
using TALRORO.WindowsPhoneDataEntities.MOD;

namespace TALRORO.APILibrary.API
{
    public class APIGroupDeleteUser : APIBase<bool>
    {

        private string mUsername;

        public APIGroupDeleteUser(string username)
        {
            mUsername = username;
        }

        public override void SendRequestToServer()
        {
            string url = GetBaseUrlWithSessionID(APIURLsPool.API_Group_DeleteUsers);
            string paramter = "reallydelete=true&email=" + UriUtil.EscapeDataString(mUsername);
            BeginSendRequest(url, paramter);
        }

        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
            endRequestToServer(fRet);
        }

        protected override void GetValueFromServer(FuncResult<bool> fres)
        {
            base.GetValueFromServer(fres);
            fres.ObjValue = fres.Result;
        }
    }
}
