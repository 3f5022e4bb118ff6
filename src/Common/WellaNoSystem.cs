/*
 * The process-wide state of a client of the cloud service: the host and base URL that every API
 * request is built on, the session and the customer that the logon request sets, and the flags the
 * transfer loops check. A "UrlBase" value in the settings store (ConfigHelper) replaces the base URL
 * that StartApp builds from the host, so that a run can point the programs at another server.
 */
using System;
using TALRORO.Common.Util;

namespace TALRORO.Common
{
    public interface ICustomers
    {
        long CustomerID { get; set; }
        long ParentID { get; set; }
        string Username { get; set; }
        string Password { get; set; }
        string UserType { get; set; }
        string EmailAddress { get; set; }
        string FirstName { get; set; }
        string LastName { get; set; }
        string AddressLine1 { get; set; }
        string AddressLine2 { get; set; }
        string City { get; set; }
        string Zip { get; set; }
        string CountryID { get; set; }
        string HomePhoneNumber { get; set; }
        string CellPhoneNumber { get; set; }
        string StateID { get; set; }
        string ReferalID { get; set; }
        string SubGroupID { get; set; }
        DateTime CreatedTime { get; set; }
        long Site { get; set; }
    }

    public class WellaNoSystem
    {
        public const string UrlBaseKey = "UrlBase";

        private static readonly WellaNoSystem instance = new WellaNoSystem();
        private string scheme = "https";
        private string urlBase;

        public static WellaNoSystem Instance
        {
            get { return instance; }
        }

        public string Host { get; set; }
        public string SrcID { get; private set; }
        public string RefID { get; private set; }
        public string SessionID { get; set; }
        public ICustomers Customer { get; set; }
        public bool IsShuttingDown { get; set; }
        public bool IsStopDownload { get; set; }
        public bool IsStopUpload { get; set; }

        /// <summary>
        /// Scheme and host without a trailing '/', or the "UrlBase" setting when it is set.
        /// </summary>
        public string UrlBase
        {
            get
            {
                if (!string.IsNullOrEmpty(urlBase))
                {
                    return urlBase;
                }
                return scheme + "://" + Host;
            }
        }

        public void StartApp(string logHeader, string host, string appId, string srcId, bool isSecure, bool isLogEnabled)
        {
            Host = host;
            RefID = appId;
            SrcID = srcId;
            scheme = isSecure ? "https" : "http";
            LogUtil.IsEnabled = isLogEnabled;
            LogUtil.LogHeader = logHeader;
            urlBase = ConfigHelper.Instance.GetValue(UrlBaseKey).TrimEnd('/');
        }

        public string GetSignUpUri()
        {
            return UrlBase + "/signup.aspx";
        }

        public string GetWellaNoUri()
        {
            return UrlBase + "/";
        }

        public string GetSubscribeUri()
        {
            return UrlBase + "/subscribe.aspx";
        }

        public string GetHQSubscribeUrl()
        {
            return UrlBase + "/group/subscribe.aspx";
        }
    }
}
