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
                    fRet.status = int.Parse(statusText);
                    if (statusText != "0")
                    {
                        fRet.Result = false;
                        fRet.Description = DictUtil.GetResource("API.NotLogOn");
                    }
                    else
                    {
                        ICustomers customer1 = new TALRORO.WindowsPhoneDataEntities.MOD.Customers();
                        try
                        {
                            customer1.CustomerID = StringUtil.StrToLong(this.mapResults["RETURN_CUSTOMERID"], 0L);
                            customer1.Username = this.mapResults["RETURN_USERNAME"];
                            customer1.Password = this.mapResults["RETURN_PASSWORD"];
                            customer1.EmailAddress = this.mapResults["RETURN_EMAIL"];
                            customer1.FirstName = this.mapResults["RETURN_FIRSTNAME"];
                            customer1.LastName = this.mapResults["RETURN_LASTNAME"];
                            customer1.AddressLine1 = this.mapResults["RETURN_ADDRESSLINE1"];
                            customer1.AddressLine2 = this.mapResults["RETURN_ADDRESSLINE2"];
                            customer1.City = this.mapResults["RETURN_CITY"];
                            customer1.Stated = this.mapResults["RETURN_STATEID"];
                            customer1.Zip = this.mapResults["RETURN_ZIP"];
                            customer1.CountryID = this.mapResults["RETURN_COUNTRYID"];
                            customer1.HomePhoneNumber = this.mapResults["RETURN_HOMEPHONENUMBER"];
                            customer1.CellPhoneNumber = this.mapResults["RETURN_CELLPHONENUMBER"];
                            customer1.ReferalID = this.mapResults["RETURN_REFERALID"];
                            customer1.UserType = this.mapResults["RETURN_USERTYPE"];
                            customer1.ParentID = StringUtil.StrToLong(this.mapResults["RETURN_PARENTID"], 0L);
                            customer1.CreatedTime = StringUtil.StrToDate(this.mapResults["RETURN_CREATEDTIME"]).ToLocalTime();
                        }
                        catch (Exception exception)
                        {
                        }
                        WellaNoSystem.Instance.Customer = customer1;
                    }
                }
                else
                {
                    fRet.Result = false;
                    fRet.Description = DictUtil.GetResource("API.Error");
                }
            }
            Action<FuncResult<bool>> actionCallback = this.ActionCallback;
            if (actionCallback != null)
            {
                actionCallback(fRet);
            }
        }
    }
}
