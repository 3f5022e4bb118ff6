/*
 * The cloud requests of the desktop app and the service as blocking calls: each sends one request
 * of the API library and waits for its callback, the way VMSettings.LoadDataFromServer does.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using DataEntitiesForWPF.MOD;
using TALRORO.APILibrary.API;
using TALRORO.Common.Util;
using TALRORO.WindowsPhoneDataEntities.MOD;

namespace TALRORO.ADAgentLibrary
{
    public class APIUtil
    {
        /// <summary>
        /// Longer than a request's own time-out, so that its failure comes back as its result.
        /// </summary>
        private const int WaitMilliseconds = 40 * 1000;

        /// <summary>
        /// Sub-users that sign up through Active Directory get the standard user type.
        /// </summary>
        private const string StandardUserType = "T";

        public static APIUtil Instance
        {
            get { return Singleton<APIUtil>.Instance; }
        }

        /// <summary>
        /// Signs in; on success WellaNoSystem holds the session and the customer.
        /// </summary>
        public FuncResult<bool> APILogonSync(string username, string password)
        {
            return SendSync(new APILogon(username, password, false));
        }

        public FuncResult<bool> APIGetCustomerInfoSync()
        {
            return SendSync(new APIGetCustomerInfo());
        }

        public AccountBalance APIGetAccountBalanceSync(bool quick)
        {
            return SendSync(new APIGetAccountBalance(quick)).ObjValue;
        }

        public GroupAccount APIGetGroupAccountSync()
        {
            return SendSync(new APIGroupGroupAccount()).ObjValue;
        }

        public FuncResult<string> APIGetGroupLandingPageSync()
        {
            return SendSync(new API_Group_GetLandingPage());
        }

        public FuncResult<List<Customers>> GetSubUsersSync()
        {
            return SendSync(new APIGetGroupUsers());
        }

        /// <summary>
        /// Adds a user who signed in through Active Directory to the group; ObjValue is the new ID.
        /// </summary>
        public FuncResult<long> CreateSubUsersSync(string email, string subUsername, long maxSpace, long maxDownload)
        {
            Customers customer = new Customers() { Username = subUsername, EmailAddress = email, UserType = StandardUserType, SubGroupID = "0" };
            return SendSync(new APICreateGroupUser(customer, maxSpace, maxDownload));
        }

        public FuncResult<long> CreateSubUsersSync(ADUser user, string userType, string subGroupID, long maxSpace, long maxDownload)
        {
            Customers customer = ToCustomer(user);
            customer.UserType = userType;
            customer.SubGroupID = subGroupID;
            return SendSync(new APICreateGroupUser(customer, maxSpace, maxDownload));
        }

        public FuncResult<long> EditSubUsersSync(ADUser user, long maxSpace, long maxDownload)
        {
            return SendSync(new APIEditSubUser(ToCustomer(user), maxSpace, maxDownload));
        }

        public FuncResult<bool> APIAllocateStorageSync(long custID, long maxSpace, long maxDownload)
        {
            return SendSync(new APIGroupAllocateStorage(custID, maxSpace, maxDownload));
        }

        public FuncResult<bool> APIGroupEnableSSOSync(bool isEnable, long custID, string password)
        {
            return SendSync(new APIGroupEnableSSO(isEnable, custID, password));
        }

        public FuncResult<bool> APIDeleteUserSync(string email)
        {
            return SendSync(new APIGroupDeleteUser(email));
        }

        private static Customers ToCustomer(ADUser user)
        {
            return new Customers()
            {
                CustomerID = user.CustomerID,
                Username = user.UserName,
                EmailAddress = user.Email,
                FirstName = user.FirstName,
                LastName = user.LastName,
                UserType = user.UserType,
                SubGroupID = user.SubGroupID,
            };
        }

        private static FuncResult<T> SendSync<T>(APIBase<T> api)
        {
            FuncResult<T> result = new FuncResult<T>();
            ManualResetEvent mre = new ManualResetEvent(false);
            api.ActionCallback += exeResult =>
            {
                result = exeResult;
                mre.Set();
            };
            api.SendRequestToServer();
            mre.WaitOne(WaitMilliseconds);
            return result;
        }
    }
}
