/*
 * Refreshes the logged-in customer's profile and stores it in the shared
 * WellaNoSystem.Instance.Customer. No new result object is built: status and error text are
 * written back into fRet, and that same fRet goes to the callback. On transport failure fRet is
 * forwarded untouched.
 */
namespace TALRORO.APILibrary.API
{
    using TALRORO.Common;
    using TALRORO.Common.Util;
    using TALRORO.WindowsPhoneDataEntities.MOD;
    using System;

    public class APIGetCustomerInfo : APIBase<bool>
    {
        public override void SendRequestToServer()
        {
            string url = base.GetBaseUrlWithSessionID(APIURLsPool.API_GetCustomerInfo, false, "");
            string query = "action=refresh";
            base.BeginSendRequest(url + "&" + query, "", null, null, null, "");
        }

        protected override void EndRequestToServer(TALRORO.WindowsPhoneDataEntities.MOD.FuncResult<bool> fRet)
        {
            if (fRet.Result)
            {
                string statusText = "";
                if (this.mapResults.TryGetValue("RETURN_STATUS", out statusText))
                {
                    // int.Parse throws on non-numeric status text.
                    fRet.status = int.Parse(statusText);
                    if (statusText != "0")
                    {
                        // Every non-zero code is reported as not logged on.
                        fRet.Result = false;
                        fRet.Description = DictUtil.GetResource("API.NotLogOn");
                    }
                    else
                    {
                        ICustomers customer = new TALRORO.WindowsPhoneDataEntities.MOD.Customers();
                        // Any exception from a missing key or a failed date parse is swallowed,
                        // and the partly filled customer is still stored. For example, if
                        // RETURN_CITY is missing, the fields from CustomerID through AddressLine2
                        // are set and the rest keep their defaults.
                        try
                        {
                            customer.CustomerID = StringUtil.StrToLong(this.mapResults["RETURN_CUSTOMERID"], 0L);
                            customer.Username = this.mapResults["RETURN_USERNAME"];
                            customer.Password = this.mapResults["RETURN_PASSWORD"];
                            customer.EmailAddress = this.mapResults["RETURN_EMAIL"];
                            customer.FirstName = this.mapResults["RETURN_FIRSTNAME"];
                            customer.LastName = this.mapResults["RETURN_LASTNAME"];
                            customer.AddressLine1 = this.mapResults["RETURN_ADDRESSLINE1"];
                            customer.AddressLine2 = this.mapResults["RETURN_ADDRESSLINE2"];
                            customer.City = this.mapResults["RETURN_CITY"];
                            customer.StateID = this.mapResults["RETURN_STATEID"];
                            customer.Zip = this.mapResults["RETURN_ZIP"];
                            customer.CountryID = this.mapResults["RETURN_COUNTRYID"];
                            customer.HomePhoneNumber = this.mapResults["RETURN_HOMEPHONENUMBER"];
                            customer.CellPhoneNumber = this.mapResults["RETURN_CELLPHONENUMBER"];
                            customer.ReferalID = this.mapResults["RETURN_REFERALID"];
                            customer.UserType = this.mapResults["RETURN_USERTYPE"];
                            customer.ParentID = StringUtil.StrToLong(this.mapResults["RETURN_PARENTID"], 0L);
                            customer.CreatedTime = StringUtil.StrToDate(this.mapResults["RETURN_CREATEDTIME"]).ToLocalTime();
                        }
                        catch (Exception exception)
                        {
                        }
                        // This replaces the process-wide customer that other code reads through
                        // the singleton.
                        WellaNoSystem.Instance.Customer = customer;
                    }
                }
                else
                {
                    fRet.Result = false;
                    fRet.Description = DictUtil.GetResource("API.Error");
                }
            }
            // The callback receives fRet itself, including any status and description changed
            // above.
            Action<FuncResult<bool>> actionCallback = this.ActionCallback;
            if (actionCallback != null)
            {
                actionCallback(fRet);
            }
        }
    }
}
