/*
 * Runs a Windows service that keeps a SignalR connection to the cloud open and answers the
 * directory requests sent over it. Start queues one monitor thread, which creates ServiceConfig
 * and opens the connection. Every minute the thread reconnects when the connection is missing or
 * disconnected, sends a LOOP_RESULT keep-alive, and drops and reopens the connection after three
 * minutes without received data. Received messages are parsed as ADAuthMessage and dispatched to
 * authentication, password change or user lookup. Each of these replies over the same connection
 * with the requester's connection ID as destConnID and an EnumResult code. The svcConnection and
 * lastToken fields are shared by the monitor thread, the config callback and the receive handlers;
 * StartConnectionWithLock serialises connection setup, and ServiceConfig.IsStopping ends the
 * loops.
 */
using TALRORO.ADAgentLibrary;
using TALRORO.APILibrary;
using TALRORO.Common;
using TALRORO.Common.ActiveDirectory;
using TALRORO.Common.Enums;
using TALRORO.Common.Util;
using TALRORO.WindowsPhoneDataEntities.MOD;
using Microsoft.AspNet.SignalR.Client;
using System;
using System.ComponentModel;
using System.DirectoryServices;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;

namespace ADAgentService
{
    public partial class ADAgentSvc : ServiceBase
    {
        /// <summary>
        /// Updated on every received message and after each connect. The monitor thread measures
        /// the three-minute idle limit from this time.
        /// </summary>
        DateTime lastDataReceiveTime = DateTime.Now;
        const string separator = "~^~";
        const string STR_AUTH = "AUTH";
        const string STR_AUTHWITHSIGNUP = "AUTHWITHSIGNUP";
        const string STR_CHANGEPASSWORD = "CHANGEPWD";
        const string STR_GETUSERINFO = "GETUSERINFO";

        /// <summary>
        /// Reply commands. Every reply carries destConnID so the server can route it back to the
        /// requesting connection.
        /// </summary>
        const string STR_RESULTCHANGEPWD = "CHANGEPWD_RESULT";
        const string STR_RESULTAUTH = "AUTH_RESULT";
        const string STR_RESULTGETUSERINFO = "GETUSERINFO_RESULT";
        const string STR_RESULTLOOP = "LOOP_RESULT";
        const string STR_LOOP = "LOOP";

        Connection svcConnection = null;
        ServiceConfig svcConfig = null;
        /// <summary>
        /// Token of the settings used for the last connection start. reStart sets it to null so
        /// that the unchanged-settings skip in StartSignalRConnection cannot apply.
        /// </summary>
        String lastToken = null;
        /// <summary>
        /// Because this lock object is static, connection setup is serialised across all instances
        /// of the class.
        /// </summary>
        private readonly static object concurrentLock = new object();

        public ADAgentSvc()
        {
            WellaNoSystem.Instance.StartApp("", "www.wellano.com", "<APP_ID>", "10", true, true);

            String appName = "ADAgent";
            // Logs go to a folder named after the app under the machine-wide common application
            // data folder, not under the service account's profile.
            String strLogRoot = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\WellaNo\\" + appName + "\\";
            LogUtil.SetLogRoot(strLogRoot);
            APIConfig.UserAgent = "WellaNo Foundation API - AD Agent- [" + GetVersion() + "]";
            // The flag is static, so it is cleared here before anything reads it.
            ServiceConfig.IsStopping = false;

            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            // OnStart returns at once, because Start only queues its work on the thread pool.
            this.Start();
        }

        /// <summary>
        /// Sleeps in 50 ms steps until maxSleep is reached, so a stop request ends the wait within
        /// about 50 ms. For example, 60000 means at most 1200 steps.
        /// </summary>
        private void SleepWithChecking(int maxSleep)
        {
            int currSleep = 0;
            while (!ServiceConfig.IsStopping)
            {
                currSleep = currSleep + 50;
                System.Threading.Thread.Sleep(50);
                if (currSleep >= maxSleep)
                    break;
            }
        }

        public void Start()
        {
            LogUtil.LogInfo("The service will start. " + GetVersion());
            // All setup and monitoring run on this one pool thread, which stays in the loop until
            // IsStopping is set.
            ThreadPool.QueueUserWorkItem(obj =>
            {
                //Try to start connection
                try
                {
                    // Creating ServiceConfig starts its polling. Later setting changes arrive on
                    // its timer thread through StartConnectionWhenConfigChanged.
                    svcConfig = new ServiceConfig(StartConnectionWhenConfigChanged);
                    LogUtil.LogInfo("The service started. Settings File Path:" + DictUtil.SettingsFilePath);
                    StartConnectionWithLock(svcConfig);
                }
                catch (Exception ex)
                {
                    LogUtil.LogError(ex);
                    // After a setup failure, the loop below keeps retrying the connection.
                    Thread.Sleep(1000);
                }
                //This thread use to send the loop and check connection status

                System.Threading.Thread.CurrentThread.Name = "Connection monitor";
                while (!ServiceConfig.IsStopping)
                {
                    try
                    {
                        // A null connection means none was opened yet or the last one was dropped,
                        // so a start is tried at once.
                        if (svcConnection == null)
                        {
                            StartConnectionWithLock(svcConfig);
                        }
                        else if (svcConnection.State == ConnectionState.Disconnected)
                        {
                            // A disconnected connection is retried through reStart after a 10
                            // second pause.
                            this.reStart(svcConfig, 10);
                        }
                        if (svcConnection != null && svcConnection.State == ConnectionState.Connected)
                        {
                            // Keep-alive carrying the current UTC ticks, sent only while the
                            // connection is connected.
                            ADAuthMessage adMessage = new ADAuthMessage(STR_RESULTLOOP);
                            adMessage.PutMsgValue("now", DateTime.UtcNow.Ticks.ToString());
                            string msg = adMessage.GetMessage();
                            svcConnection.Send(msg);
                        }
                        // Any received message, including a server LOOP, resets this clock. Three
                        // quiet minutes force a full stop and reconnect.
                        if (DateTime.Now.Subtract(this.lastDataReceiveTime).TotalMinutes > 3)
                        {
                            if (this.svcConnection != null)
                            {
                                this.svcConnection.Stop();
                                this.svcConnection = null;
                            }
                            LogUtil.LogInfo($"Did not receive data since {this.lastDataReceiveTime}, period={DateTime.Now.Subtract(this.lastDataReceiveTime).TotalMinutes}mins, restart signalR connection");
                            this.reStart(svcConfig, 10);
                        }
                        // One pass per minute; a stop request cuts the wait short.
                        SleepWithChecking(60000); //60s
                    }
                    catch (Exception ex)
                    {
                        LogUtil.LogError(ex);
                        // After an error, the next pass comes after 30 seconds instead of 60.
                        SleepWithChecking(30000);
                    }

                }
            });
        }

        public void StartConnectionWhenConfigChanged(ServiceConfig config)
        {
            // Runs on the ServiceConfig timer thread. The logged token holds the passwords only as
            // part of a hash.
            LogUtil.LogInfo("Configuration changed, restart the connection. token=" + config.ToString());

            // Stopping the old connection lets StartConnectionWithLock find it disconnected and
            // build a new one with the new settings.
            if (svcConnection != null)
                svcConnection.Stop();

            StartConnectionWithLock(config);
        }

        public void StartConnectionWithLock(ServiceConfig config)
        {
            try
            {
                // The state is checked once outside the lock to return early, then again inside
                // it, because another thread may start a connection while this one waits for the
                // lock.
                if (svcConnection != null && svcConnection.State != ConnectionState.Disconnected)
                {
                    LogUtil.LogInfo($"StartConnection 1 out of lock, skipped, state={svcConnection.State}");
                    return;
                }
                lock (concurrentLock)
                {
                    if (svcConnection != null && svcConnection.State != ConnectionState.Disconnected)
                    {
                        LogUtil.LogInfo($"StartConnection 2 in lock, skipped, state={svcConnection.State}");
                        return;
                    }

                    // The lock stays held through the logon and up to 60 seconds of waiting for
                    // the start.
                    StartSignalRConnection(config);
                }
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex);
            }
        }

        private void StartSignalRConnection(ServiceConfig config)
        {
            if (ServiceConfig.IsStopping)
            {
                LogUtil.LogInfo("ServiceConfig.IsStopping");
                return;
            }

            String token = config.ToString();
            LogUtil.LogInfo($"ConfigInformations: GroupUserName={config.GroupUsername}  domainserver={config.DomainServer} lastToken={lastToken} thisToken={token}  svcConnection {(svcConnection == null ? "=" : "!")}= null  ");
            // No connection is opened when the app marked the agent Stopped or a required setting
            // is empty. svcConnection then stays as it is, so the monitor loop tries again each
            // minute.
            if (config.Status == "Stopped" || String.IsNullOrEmpty(config.GroupUsername) || String.IsNullOrEmpty(config.GroupUserPassword) || String.IsNullOrEmpty(config.DomainServer))
            {
                LogUtil.LogInfo("The config.Status was stopped or GroupUsername or DomainServer is empty");
                return;
            }

            //no changes, skip
            if (token == lastToken && svcConnection != null && svcConnection.State == ConnectionState.Connected)
            {
                LogUtil.LogInfo("StartSignalRConnection, skipped; token is same " + token + ", state is connected.");
                return;
            }

            if (svcConnection != null)
            {
                LogUtil.LogInfo("~^~ svcConnection.State=" + svcConnection.State + " ~^~");
                // A connection that is neither connected nor disconnected, for example still
                // connecting, is stopped and dropped, and this call returns without connecting.
                // The next monitor pass then finds null and starts fresh.
                if (svcConnection.State != ConnectionState.Disconnected)
                {
                    svcConnection.Stop();
                    svcConnection = null;
                    return;
                }
            }

            String adauthurlbase = WellaNoSystem.Instance.UrlBase + "/PersistentConn/ADIdentity";
            // Logs on with the group account first. The session ID read below comes from this
            // logon and authenticates the connection.
            FuncResult<Boolean> fr = Singleton<APIUtil>.Instance.APILogonSync(config.GroupUsername, config.GroupUserPassword);
            if (!fr.Result)
            {
                LogUtil.LogError("LogonError:  adauthurlbase=" + adauthurlbase + " Result Description:" + fr.Description + " Result Status:" + fr.status.ToString());
                return;
            }
            String sessionId = WellaNoSystem.Instance.SessionID;
            String queryString = "SessionID=" + sessionId + "&domain=" + config.DomainServer;
            // The session ID travels in the query string. The log lines below use this masked copy
            // instead.
            String maskedQueryString = "SessionID=***&domain=" + config.DomainServer;
            svcConnection = new Connection(adauthurlbase, queryString);
            svcConnection.Received += (data) =>
            {
                LogUtil.LogInfo("ReceivedData!QueryString=" + maskedQueryString);
                receivedData(data, config);
            };
            svcConnection.Error += (ex) =>
            {
                LogUtil.LogError("svcConnection Exception:" + ex.Message);
            };
            svcConnection.Closed += () =>
            {
                LogUtil.LogError("svcConnection.Closed");
            };
            svcConnection.ConnectionSlow += () =>
            {
                LogUtil.LogInfo("svcConnection.ConnectionSlow");
            };
            svcConnection.Reconnected += () =>
            {
                LogUtil.LogInfo("svcConnection.Reconnected");
            };
            svcConnection.Reconnecting += () =>
            {
                LogUtil.LogInfo("svcConnection.Reconnecting");
            };
            svcConnection.StateChanged += (StateChange sc) =>
            {
                LogUtil.LogInfo($"svcConnection.StateChanged; {sc.OldState}=>{sc.NewState}");
            };

            var task = svcConnection.Start();
            // lastToken is recorded as soon as the start begins, before it is known whether the
            // start succeeds.
            this.lastToken = token;
            LogUtil.LogInfo("SVCConnection is created.((" + " adauthurlbase=" + adauthurlbase + " Querystring=" + maskedQueryString + ")"
                + " ThreadName=" + System.Threading.Thread.CurrentThread.Name + " ThreadID=" + System.Threading.Thread.CurrentThread.ManagedThreadId);
            // Waits at most 60 seconds; on time-out it only logs false. A failed start throws
            // here, and StartConnectionWithLock logs the exception.
            var started = task.Wait(TimeSpan.FromSeconds(60));
            // Resets the idle clock so the three-minute check counts from this connect.
            this.lastDataReceiveTime = DateTime.Now;
            LogUtil.LogInfo($"SVCConnection created, result={started}");

        }

        private void receivedData(String data, ServiceConfig config)
        {
            try
            {
                // Set before parsing, so even unparsable data counts as activity.
                this.lastDataReceiveTime = DateTime.Now;
                ADAuthMessage adMessage = new ADAuthMessage();
                // Malformed messages are dropped without a reply.
                if (!adMessage.Parse(data))
                    return;
                // Commands other than these five are ignored.
                switch (adMessage.Command)
                {
                    case STR_AUTH:
                    case STR_AUTHWITHSIGNUP:
                        this.authMessage(adMessage, config);
                        break;
                    case STR_CHANGEPASSWORD:
                        this.changeADPassword(adMessage, config);
                        break;
                    case STR_GETUSERINFO:
                        this.getUserInfo(adMessage, config);
                        break;
                    case STR_LOOP:
                        LogUtil.LogInfo("Server send LOOP command");
                        break;

                }
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex);
                // After an unexpected error, the current connection is stopped so the monitor loop
                // reconnects it. With no connection, a restart is tried after 10 seconds on this
                // thread.
                if (svcConnection != null)
                {
                    svcConnection.Stop();
                }
                else
                {
                    this.reStart(config);
                }
            }
        }

        private void getUserInfo(ADAuthMessage adMessage, ServiceConfig config)
        {
            try
            {
                // Status stays OK unless the search finds nothing or throws. The reply is sent in
                // every case.
                EnumResult status = EnumResult.OK;
                String message = "";
                String domainUserName = adMessage.GetValue("username");
                String sourceConnID = adMessage.GetValue("connectionId");


                SearchResult searchResult = null;
                try
                {
                    // The lookup uses the configured administrator account, not the requesting
                    // user's credentials.
                    ActiveDirectoryAPI adAPI = new ActiveDirectoryAPI(config.DomainServer, config.DomainAdmin, config.DomainAdminPassword, true);
                    searchResult = adAPI.SearchUserByUsername(domainUserName, EnumUserType.AnyUser, true);
                    adAPI.Close();
                    if (searchResult == null)
                    {
                        message = "Can't find this user.";
                        status = EnumResult.NotFound;
                    }
                }
                catch (Exception ex)
                {
                    message = ex.Message;
                    status = EnumResult.Exception;
                }
                adMessage = new ADAuthMessage(STR_RESULTGETUSERINFO);
                adMessage.PutMsgValue("username", domainUserName);
                adMessage.PutMsgValue("destConnID", sourceConnID);
                adMessage.PutMsgValue("status", ((Int32)status).ToString());
                adMessage.PutMsgValue("descr", message);

                if (searchResult != null)
                {
                    // User fields are added only when the user was found. A NotFound or Exception
                    // reply carries just username, destConnID, status and descr.
                    ADUser user = ADUser.GetADUserByRecord(searchResult.GetDirectoryEntry());

                    adMessage.PutMsgValue("sAMAccountName", user.UserName);
                    adMessage.PutMsgValue("Email", user.Email);
                    adMessage.PutMsgValue("AccountDisabled", user.AccountDisabled.ToString());
                    adMessage.PutMsgValue("PasswordExpired", user.PasswordExpired.ToString());
                    adMessage.PutMsgValue("FirstName", user.FirstName);
                    adMessage.PutMsgValue("LastName", user.LastName);
                    adMessage.PutMsgValue("CreatedTime", user.Created.ToString());
                    adMessage.PutMsgValue("ModifiedTime", user.Modified.ToString());
                    adMessage.PutMsgValue("Description", user.Description);
                    adMessage.PutMsgValue("LoginCount", user.LoginCount.ToString());
                    adMessage.PutMsgValue("GUID", user.GUID);
                }


                String strMsg = adMessage.GetMessage();
                this.svcConnection.Send(strMsg);

                LogUtil.LogInfo("ADAgentServiceSentData:GETUSERINFO_Result:UserName=" + domainUserName + " status ="
                    + status.ToString() + " message=" + message);
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex);
            }
        }

        private void changeADPassword(ADAuthMessage adMessage, ServiceConfig config)
        {
            try
            {
                EnumResult status = EnumResult.OK;
                String message = "";
                String domainUserName = adMessage.GetValue("username");
                String oldPassWd = adMessage.GetValue("oldPassword");
                String newPassWd = adMessage.GetValue("newPassword");
                String sourceConnID = adMessage.GetValue("connectionId");

                try
                {
                    // Password change is refused with NotAuthenticated unless the app enabled it.
                    if (config.IsAutoChangeServicePassword)
                    {
                        // Binding as the user with the old password checks that password. A wrong
                        // one throws, so the change is never attempted.
                        ActiveDirectoryAPI userAPI = new ActiveDirectoryAPI(config.DomainServer, domainUserName, oldPassWd, false);
                        userAPI.Close();
                        // The change itself is made with the administrator account, which is
                        // closed even if ChangePassword throws.
                        ActiveDirectoryAPI adAPI = new ActiveDirectoryAPI(config.DomainServer, config.DomainAdmin, config.DomainAdminPassword, true);
                        try
                        {
                            message = adAPI.ChangePassword(domainUserName, newPassWd, EnumUserType.AnyUser);
                        }
                        finally
                        {
                            adAPI.Close();
                        }
                    }
                    else
                    {
                        message = "Disable change password.";
                        status = EnumResult.NotAuthenticated;
                    }
                }
                catch (Exception ex)
                {
                    message = ex.Message;
                    status = EnumResult.Exception;
                }

                if (status == EnumResult.OK)
                {
                    // On success, the text returned by ChangePassword is replaced by this fixed
                    // message.
                    message = "Change passwords successful.";
                }

                adMessage = new ADAuthMessage(STR_RESULTCHANGEPWD);
                adMessage.PutMsgValue("username", domainUserName);
                adMessage.PutMsgValue("destConnID", sourceConnID);
                adMessage.PutMsgValue("status", ((Int32)status).ToString());
                adMessage.PutMsgValue("descr", message);
                String strMsg = adMessage.GetMessage();
                this.svcConnection.Send(strMsg);
                LogUtil.LogInfo("ADAgentService:ChangePasswords_Result: status =" + ((Int32)status).ToString() + " message=" + message);
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex);
            }

        }

        private void authMessage(ADAuthMessage adMessage, ServiceConfig config)
        {
            try
            {
                String command = adMessage.Command;
                String domainUserName = adMessage.GetValue("username");
                String password = adMessage.GetValue("password");
                String clientIP = adMessage.GetValue("clientIP");
                String sourceConnID = adMessage.GetValue("connectionId");
                String descr = "";
                LogUtil.LogInfo("Received data: DomainUserName=" + domainUserName + " clientIP =" + clientIP + " sourceConnID =" + sourceConnID);
                EnumResult status = EnumResult.OK;
                try
                {
                    // AUTH only checks the credentials by binding as the user. If no exception is
                    // thrown, the status stays OK.
                    if (command == STR_AUTH)
                    {
                        ActiveDirectoryAPI adAPI = new ActiveDirectoryAPI(config.DomainServer, domainUserName, password, false);
                        adAPI.Close();
                    }
                    else if (command == STR_AUTHWITHSIGNUP)
                    {
                        if (config.IsAutoCreateSubUser)
                        {
                            ActiveDirectoryAPI adAPI = new ActiveDirectoryAPI(config.DomainServer, domainUserName, password, false);
                            adAPI.Close();
                            string sub = domainUserName.Split('@')[0];
                            // New sub-users get the default space and download limits held by
                            // ServiceConfig.
                            FuncResult<Int64> newApiResult = Singleton<APIUtil>.Instance.CreateSubUsersSync(domainUserName, sub, config.MaxSpace, config.MaxDownloadBytes);
                            // Either a false Result or a non-zero status counts as failure, and
                            // the reply carries the server's description.
                            if (!newApiResult.Result || newApiResult.status != 0)
                            {
                                status = EnumResult.Failed;
                                descr = newApiResult.Description;
                            }
                        }
                        else
                        {
                            // When auto-creation is off, AUTHWITHSIGNUP is refused without
                            // checking the credentials.
                            status = EnumResult.NotAuthenticated;
                            descr = "You are forbidden to logon by Active Directory policy, please contact your Active Directory Administrator for more help.";
                        }

                    }
                }
                catch (Exception ex)
                {
                    LogUtil.LogError(ex);
                    status = EnumResult.Exception;
                    descr = ex.Message;
                }

                adMessage = new ADAuthMessage(STR_RESULTAUTH);
                adMessage.PutMsgValue("username", domainUserName);
                adMessage.PutMsgValue("destConnID", sourceConnID);
                adMessage.PutMsgValue("status", ((Int32)status).ToString());
                adMessage.PutMsgValue("descr", descr);
                // Tells the server whether the app allows caching the user's credentials.
                adMessage.PutMsgValue("CacheCredential", config.CacheCredential.ToString());

                String strMsg = adMessage.GetMessage();
                this.svcConnection.Send(strMsg);
                LogUtil.LogInfo("sent data: DomainUserName=" + domainUserName + " destConnID=" + sourceConnID + " status =" + status.ToString() + " descr=" + descr + " Command=" + command + " cachecredential=" + config.CacheCredential.ToString());
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex);
            }
        }

        private void reStart(ServiceConfig config, int second = 10)
        {
            // Clearing the token keeps the unchanged-settings skip from blocking this retry.
            lastToken = null;
            // Waits the given number of seconds (10 by default) first; a stop request cuts the
            // wait short.
            SleepWithChecking(1000 * second);
            LogUtil.LogInfo("The SVCConnection will restart.");
            StartConnectionWithLock(config);
        }

        protected override void OnStop()
        {
            // Set first, so the monitor loop, SleepWithChecking and the ServiceConfig polling all
            // wind down.
            ServiceConfig.IsStopping = true;
            if (svcConnection != null)
                svcConnection.Stop(TimeSpan.FromSeconds(5)); // Stop the server.
            LogUtil.LogInfo("The service stopped.");
        }

        public static String GetVersion()
        {
            try
            {
                String ver = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                ver = ver.Substring(0, ver.LastIndexOf('.'));
                return "V" + ver;
            }
            catch { }
            // Any failure yields an empty string instead of an exception; the result is used only
            // in log lines and the user agent.
            return "";
        }
    }
}
