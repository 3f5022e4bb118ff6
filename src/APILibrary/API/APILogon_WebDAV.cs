/*
 * Logs a user on with username, password and device ID, sending them in the request body to the
 * logon URL, which carries no session ID. EndRequestToServer turns the status into a message; on
 * "0", GetValueFromServer builds a Customers object and stores it, together with the session ID,
 * in WellaNoSystem.Instance, where later requests such as the folder listing read the customer.
 */
namespace TALRORO.APILibrary.API
{
    using TALRORO.Common;
    using TALRORO.Common.Util;
    using TALRORO.WindowsPhoneDataEntities.MOD;

    public class APILogon_WebDAV : APIBase<Customers>
    {
        private string mUsername;
        private string mPassword;
        private string mMac;
        /// <summary>
        /// Stored but not used when the request is built.
        /// </summary>
        private bool mIsencrypted;
        private bool mIsAutoLogOn = false ;

        public APILogon_WebDAV(string username, string password, string mac, bool isEncrypted,bool isAutoLogOn=false)
        {
            this.mUsername = username;
            this.mPassword = password;
            this.mMac = mac;
            this.mIsencrypted = isEncrypted;
            this.mIsAutoLogOn = isAutoLogOn;
        }

        public override void SendRequestToServer()
        {
            // GetBaseUrl is used here instead of GetBaseUrlWithSessionID because the session ID
            // only comes back in this reply.
            string urlData = base.GetBaseUrl(APIURLsPool.API_Logon, true);
            // The escaped username, password and device ID fill the three placeholders in order.
            string strParams = string.Format("username={0}&password={1}&DeviceID={2}", UriUtil.EscapeDataString(new object[] { this.mUsername, this.mPassword, this.mMac }));
            string relogonStr = "";
            if (this.mIsAutoLogOn == true)
                relogonStr = "&relogon=true";

            base.BeginSendRequest(urlData, strParams+ relogonStr, null, null, null, null);
        }

        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
            FuncResult<Customers> fres = new FuncResult<Customers>();
            if (fRet.Result)
            {
                string statusText = "";
                if (this.mapResults.TryGetValue("RETURN_STATUS", out statusText))
                {
                    fres.status = int.Parse(statusText);
                    // The failure message is chosen in order: the localized not-activated text for
                    // status "21", then the server's RETURN_STATUSDESCR if it is not empty,
                    // otherwise a generic logon failure.
                    if (statusText != "0")
                    {
                        string statusDescr = "";
                        this.mapResults.TryGetValue("RETURN_STATUSDESCR", out statusDescr);
                        fres.Result = false;
                        if (statusText == "21")
                        {
                            fres.Description = DictUtil.GetResource("API.NotActivated");
                        }
                        else if (!string.IsNullOrEmpty(statusDescr))
                        {
                            fres.Description = statusDescr;
                        }
                        else
                        {
                            fres.Description = DictUtil.GetResource("API.LogonFailed");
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
                    fres.Description = DictUtil.GetResource("API.ServerUnknowError");
                }
            }
            else
            {
                fres.Result = false;
                fres.Description = DictUtil.GetResource("API.Network.Error");
            }
            if (base.ActionCallback != null)
            {
                base.ActionCallback(fres);
            }
        }

        /// <summary>
        /// Reads the session and account fields from the reply with the indexer, so a successful
        /// reply is expected to contain each of these keys.
        /// </summary>
        protected override void GetValueFromServer(FuncResult<Customers> fres)
        {
            base.GetValueFromServer(fres);
            string sessionID = this.mapResults["RETURN_SESSIONID"];
            string sParentID = this.mapResults["RETURN_PARENTID"];
            string customerID = this.mapResults["RETURN_CUSTOMERID"];
            string userType = this.mapResults["RETURN_USERTYPE"];
            string statusDescr = this.mapResults["RETURN_STATUSDESCR"];
            Customers customers = new Customers();
            customers.CustomerID = StringUtil.StrToLong(customerID, 0L);
            customers.ParentID = StringUtil.StrToLong(sParentID, 0L);
            customers.Username = this.mapResults["RETURN_USERNAME"];
            // The password is taken from the constructor argument, as the reply does not return
            // it.
            customers.Password = this.mPassword;
            customers.UserType = userType;
            customers.SesID = sessionID;
            // Replacing the global customer and session makes every later request use this
            // account.
            WellaNoSystem.Instance.Customer = customers;
            WellaNoSystem.Instance.SessionID = sessionID;
            fres.ObjValue = customers;
        }

    }
}
