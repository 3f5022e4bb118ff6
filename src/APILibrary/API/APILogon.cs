/*
 * Logs a user on and, on success, records the session ID and a Customers object for the rest of
 * the client. SendRequestToServer posts the credentials to the logon endpoint. EndRequestToServer
 * maps RETURN_STATUS to a result and a message, and GetValueFromServer stores the returned IDs
 * before ActionCallback runs, so the callback already sees the new session.
 */
using TALRORO.Common;
using TALRORO.Common.Util;
using TALRORO.WindowsPhoneDataEntities.MOD;
using System;

namespace TALRORO.APILibrary.API
{
    public class APILogon : APIBase<bool>
    {
        private string mUsername;
        private string mPassword;
        private bool mIsencrypted;
        /// <summary>
        /// When set through the constructor's isRelogon argument, relogon=true is added to the URL.
        /// </summary>
        private bool mIsAutoLogOn = false;
        public APILogon(string username, string password, bool isEncrypted, bool isRelogon = false)
        {
            mUsername = username;
            mPassword = password;
            mIsencrypted = isEncrypted;
            mIsAutoLogOn = isRelogon;
        }

        public override void SendRequestToServer()
        {
            // Uses GetBaseUrl rather than the session variant, because the session ID only comes
            // back from this call.
            string apiurl = GetBaseUrl(APIURLsPool.API_Logon, true);
            if (mIsAutoLogOn)
            {
                apiurl += "&relogon=true";
            }
            string paramter;
            paramter = string.Format("username={0}&password={1}", UriUtil.EscapeDataString(mUsername, mPassword));
            try
            {
                BeginSendRequest(apiurl, paramter);
            }
            catch (System.Exception)
            {
                throw;
            }

        }

        protected override void EndRequestToServer(FuncResult<bool> fRet)
        {
            if (fRet.Result)
            {
                string strStatus = "";
                if (mapResults.TryGetValue("RETURN_STATUS", out strStatus))
                {
                    fRet.status = int.Parse(strStatus);
                    if (strStatus != "0")
                    {
                        fRet.Result = false;
                        // Status 21 means the account is not activated yet; every other nonzero
                        // status gets the general logon failure text.
                        if (strStatus == "21")
                        {
                            fRet.Description = DictUtil.GetResource("API.NotActivated");
                        }
                        else
                        {
                            fRet.Description = DictUtil.GetResource("API.LogonFailed");
                        }

                        fRet.status = StringUtil.StrToInt(strStatus, 0);
                    }
                    else
                    {
                        GetValueFromServer(fRet);
                    }
                }
                else
                {
                    fRet.Result = false;
                    fRet.Description = DictUtil.GetResource("API.ServerUnknowError");
                }
            }
            else
            {
                // On transport failure, Result stays false as received and the description is
                // replaced with the network error text.
                fRet.Description = DictUtil.GetResource("API.Network.Error");
            }

            if (ActionCallback != null)
                ActionCallback(fRet);
        }

        protected override void GetValueFromServer(FuncResult<bool> fres)
        {
            base.GetValueFromServer(fres);
            // Each key is read with the indexer, so a status-0 reply must carry all four; the ID
            // strings fall back to 0 when StrToLong can't read them.
            string SesID = mapResults["RETURN_SESSIONID"];
            string ParentID = mapResults["RETURN_PARENTID"];
            string CustomerID = mapResults["RETURN_CUSTOMERID"];
            string userType = mapResults["RETURN_USERTYPE"];
            ICustomers customer = new Customers();
            customer.CustomerID = StringUtil.StrToLong(CustomerID, 0);
            customer.ParentID = StringUtil.StrToLong(ParentID, 0);
            customer.Username = mUsername;
            customer.Password = mPassword;
            customer.UserType = userType;
            this.SesID = SesID;
            // The customer, including the password exactly as passed in, and the session become
            // the shared state in WellaNoSystem.Instance.
            WellaNoSystem.Instance.Customer = customer;
            WellaNoSystem.Instance.SessionID = SesID;
            fres.ObjValue = true;
        }
    }
}
