/*
 * Asks the server, within the current session, to compare a password of the given type (the email
 * password by default) with the stored one. Completion goes through the base class's
 * endRequestToServer helper, and the GetValueFromServer override sets ObjValue to true.
 */
using TALRORO.Common.Enums;
using TALRORO.Common.Util;
using TALRORO.WindowsPhoneDataEntities.MOD;


namespace TALRORO.APILibrary.API
{
    /// <summary>
    /// Compare password
    /// </summary>
    public class API_ComparePassword : APIBase<bool>
    {
        private int psdtype = (int)EnumPasswordType.EMAIL_PASSWORD;
        private string psd = "";

        public API_ComparePassword(string password, EnumPasswordType passwordtype = EnumPasswordType.EMAIL_PASSWORD)
        {
            this.psdtype = (int)passwordtype;
            this.psd = password;
        }

        public override void SendRequestToServer()
        {
            var baseUrl = GetBaseUrlWithSessionID("/api/secure/comparepassword.aspx");


            string param = "type={0}&password={1}";
            // Both the numeric type code and the password are escaped before being placed into the
            // query string.
            object[] p = UriUtil.EscapeDataString(psdtype, this.psd);
            var paramStr = string.Format(param, p);

            this.BeginSendRequest(baseUrl + "&" + paramStr);
        }

        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
            this.endRequestToServer(fRet);
        }

        protected override void GetValueFromServer(FuncResult<bool> fres)
        {
            base.GetValueFromServer(fres);

            // ObjValue is set to true after the base processing; no comparison outcome is read
            // from the response here.
            fres.ObjValue = true;
        }
    }
}
