/*
 * Creates a new account from a user name, password, email, security key and device ID, and reports
 * whether the account can be used right away. GenerateSignupUniqueIDandSecureKey produces a device
 * ID and a key derived from it. GetValueFromServer turns the NEEDCONFIRM flag into ObjValue.
 */
using TALRORO.Common;
using TALRORO.Common.Util;
using TALRORO.WindowsPhoneDataEntities.MOD;
using System;

namespace TALRORO.APILibrary.API
{
    public class APISignup : APIBase<bool>
    {
        protected string username;
        protected string password;
        protected string EmailAddress;
        private string SecurityKey;
        private string DeviceID;
        /// <summary>
        /// For derived classes; every field stays null until they set it.
        /// </summary>
        protected APISignup()
        {

        }
        public APISignup(string name, string pass, string Email, string securityKey, string deviceID)
        {
            this.username = name;
            this.password = pass;
            this.EmailAddress = Email;
            this.SecurityKey = securityKey;
            this.DeviceID = deviceID;
        }

        public override void SendRequestToServer()
        {
            string apiUrl = GetBaseUrl(APIURLsPool.API_CreatNewUser, true);
            string paramter = string.Format("username={0}&password={1}&email={2}&SecurityKey={3}&DeviceID={4}",
                UriUtil.EscapeDataString(username),
                UriUtil.EscapeDataString(password),
                UriUtil.EscapeDataString(EmailAddress),
                UriUtil.EscapeDataString(SecurityKey),
                DeviceID
                );
            BeginSendRequest(apiUrl, paramter);
        }

        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
            endRequestToServer(fRet);
        }

        protected override void GetValueFromServer(FuncResult<bool> fres)
        {
            base.GetValueFromServer(fres);

            // Result is true in both branches. ObjValue is false when the server reports that the
            // account needs confirmation, and true otherwise. A literal text is used whenever the
            // resource lookup returns empty.
            if (StringUtil.StrToBool(mapResults["RETURN_NEEDCONFIRM"],false))
            {
                fres.Description = DictUtil.GetResource("API.NeedConfirm");
                if (string.IsNullOrEmpty(fres.Description))
                {
                    fres.Description = "NeedConfirm";
                }
                fres.Result = true;
                fres.ObjValue = false;
            }
            else
            {
                fres.Description = DictUtil.GetResource("API.NoNeedConfirm");
                if (string.IsNullOrEmpty(fres.Description))
                {
                    fres.Description = "NoNeedConfirm";
                }
                fres.Result = true;
                fres.ObjValue = true;
            }
        }

        public static string[] GenerateSignupUniqueIDandSecureKey()
        {
            string DeviceID = UACCheckUtil.GetMachineDeviceID();
            int num;
            string code;
            string md5;
            DateTime time = DateTime.Now;
            time = time.ToUniversalTime();
            // The UTC month, 1 to 12, is the position where SecretKey is spliced in; in March, a
            // device ID 'ABCDEFGH' becomes 'ABC', then SecretKey, then 'DEFGH'. An ID no longer
            // than the month number is doubled instead, and the result is passed through
            // EncryptStringBySHA, so the output changes when the UTC month does.
            num = time.Month;
            code = DeviceID;

            if (code.Length > num)
                code = code.Substring(0, num) + SecretKey + code.Substring(num);
            else
                code = code + DeviceID;
            md5 = StringUtil.EncryptStringBySHA(code);
            return new string[] { DeviceID, md5 };
        }
        /// <summary>
        /// Splice text for GenerateSignupUniqueIDandSecureKey; because it is static, it is
        /// initialised before the method first runs.
        /// </summary>
        static private string SecretKey = "YOUR_SIGNUP_SECRET_KEY";
    }
}
