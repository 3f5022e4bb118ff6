/*
 * Turns single sign-on on or off for a group customer, sending the account password with the
 * request.
 */
using TALRORO.Common.Util;
using TALRORO.WindowsPhoneDataEntities.MOD;
using System;
using System.Linq;
using System.Text;

namespace TALRORO.APILibrary.API
{
    public class APIGroupEnableSSO : APIBase<bool>
    {
        private bool enablesso;
        private long custid;
        private string psd;
        public APIGroupEnableSSO(bool enableSSO, long custID , string password)
        {
            enablesso = enableSSO;
            custid = custID;
            psd = password;
        }

        public override void SendRequestToServer()
        {
            string url = GetBaseUrlWithSessionID(APIURLsPool.API_Group_EnableSSO);
            StringBuilder paramter = new StringBuilder();
            // Each part starts with '&'; for example, true and 7 give
            // '&action=enable&custID=7&password=' followed by the escaped password.
            paramter.Append("&action=" + (enablesso ? "enable" : "disable"));
            paramter.Append("&custID=" + custid.ToString());
            paramter.Append("&password=" + Uri.EscapeDataString(psd));
            var p = paramter.ToString();
            BeginSendRequest(url, p);
        }

        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
            endRequestToServer(fRet);
        }

        protected override void GetValueFromServer(FuncResult<bool> fres)
        {
            base.GetValueFromServer(fres);
            // Reaching this method counts as success, so ObjValue is true for both enable and
            // disable.
            fres.ObjValue = true;
        }
    }
}
