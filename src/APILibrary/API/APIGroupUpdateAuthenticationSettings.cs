/*
 * Sends four group authentication settings to the server and reports true once the reply comes
 * back. The values are kept as strings and escaped together. They are then formatted into a query
 * string, which is appended to the update-settings URL after an ampersand.
 */
using TALRORO.WindowsPhoneDataEntities.MOD;

namespace TALRORO.APILibrary.API
{
    public class APIGroupUpdateAuthenticationSettings : APIBase<bool>
    {
        private string maxSpace;
        private string maxDownloadbytes;
        private string isCacheCredential;
        private string isAutoCreateUser;

        public APIGroupUpdateAuthenticationSettings(string maxspace, string maxdownloadbytes, string iscachecredential, string isautocreateuser)
            : base()
        {
            maxSpace = maxspace;
            maxDownloadbytes = maxdownloadbytes;
            isCacheCredential = iscachecredential;
            isAutoCreateUser = isautocreateuser;
        }

        public override void SendRequestToServer()
        {
            string serverUrl = GetBaseUrlWithSessionID(APIURLsPool.API_Group_UpdateAuthenticationSettings, false);

            string queryFormat = "MaxSpace={0}&MaxDownloadbytes={1}&CacheCredential={2}&autoCreateUser={3}";
            // EscapeDataString takes all four values, and its result fills placeholders {0} to {3}
            // in order, so the argument order must match the names in queryFormat.
            string query = string.Format(queryFormat, Common.Util.UriUtil.EscapeDataString(maxSpace, maxDownloadbytes, isCacheCredential, isAutoCreateUser));

            BeginSendRequest(serverUrl + "&" + query);
        }

        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
            endRequestToServer(fRet);
        }

        protected override void GetValueFromServer(FuncResult<bool> fres)
        {
            base.GetValueFromServer(fres);

            // No reply fields are read, and reaching this point counts as success.
            fres.ObjValue = true;
        }
    }
}
