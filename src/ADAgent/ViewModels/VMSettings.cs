/*
 * Serves as the settings screen's view model. It fetches the group's authentication settings from
 * the server, mirrors them into local config, and exposes quotas, sub-user creation, service
 * password change and credential caching as bindable properties. Each server call is asynchronous
 * and is made blocking by waiting on a ManualResetEvent for up to ten seconds. DoLoadData pulls
 * from the server before it reads config. SaveData and SaveDataSpace only write config, and
 * pushing values to the server goes through the static SaveDataToServer. Starting and stopping
 * only record a status string in config and show a message.
 */
using TALRORO.ADAgent.Resource;
using TALRORO.ADAgentLibrary;
using TALRORO.APILibrary.API;
using TALRORO.Common.Util;
using TALRORO.WindowsPhoneDataEntities.MOD;
using Microsoft.Win32;
using System;
using System.Threading;
using System.Windows;

namespace TALRORO.ADAgent.ViewModels
{
    public class VMSettings : VMBase
    {
        #region constructor method 构造函数

        public VMSettings() : base() { }
        public VMSettings(EventHandler eventLoaded = null) : base(eventLoaded)
        {
        }

        #endregion constructor method 构造函数

        #region property 属性

        public long DefaultMaxSpace
        {
            get { return defaultSpace; }
            set
            {
                this.SetProperty(ref defaultSpace, value);
            }
        }

        public long DefaultMaxDownloadBytes
        {
            get { return defaultDownloadBytes; }
            set
            {
                this.SetProperty(ref defaultDownloadBytes, value);
            }
        }

        /// <summary>
        /// the state of ADAgent service, Start or Stopped
        /// </summary>
        public string ServiceState
        {
            get { return serviceState; }
            set
            {
                this.SetProperty(ref serviceState, value);
            }
        }

        public bool IsAutoCreateSubUser
        {
            get { return isAutoCreateSubUser; }
            set
            {
                this.SetProperty(ref isAutoCreateSubUser, value);
            }
        }

        public bool IsAutoChangeServicePassword
        {
            get { return isAutoChangeServicePassword; }
            set
            {
                this.SetProperty(ref isAutoChangeServicePassword, value);
            }
        }

        /// <summary>
        /// Read-only and empty until GetLandingPageUrl fills its backing field.
        /// </summary>
        public string LandingPageUrl
        {
            get { return landingPageUrl; }
        }

        public bool IsCacheCredential
        {
            get { return isCacheCredential; }
            set
            {
                this.SetProperty(ref isCacheCredential, value);
            }
        }

        /// <summary>
        /// Holds whatever the last LoadDataFromServer call received, which is null when that reply
        /// carried no setting.
        /// </summary>
        public AuthenticationSetting AuthenticationSetting
        {
            get { return authenticationSetting; }
        }
        #endregion property 属性

        #region load and save data 获取和保存数据

        protected override void DoLoadData()
        {
            // The server fetch must run first because it writes the quota, auto-create and
            // credential-caching values into config, and the reads below then pick them up.
            this.LoadDataFromServer();
            ConfigHelper.GetDefaultSettings(out defaultSpace,out defaultDownloadBytes);    
            // Backing fields are assigned directly rather than through the properties, so these
            // loads bypass SetProperty.
            serviceState = ConfigHelper.Instance.GetValue("ConfigHelper_Status");

            isAutoCreateSubUser = StringUtil.StrToBool(ConfigHelper.Instance.GetValue("ConfigHelper_AutoCreateSubUser"), false);
            isAutoChangeServicePassword = StringUtil.StrToBool(ConfigHelper.Instance.GetValue("ConfigHelper_AutoChangeServicePassword"), false);
            // This replaces the field's initial true, with false passed as the fallback when
            // converting the stored string.
            isCacheCredential = StringUtil.StrToBool(ConfigHelper.Instance.GetValue("CacheCredentail"), false);
        }

        /// <summary>
        /// Blocks the calling thread until the callback fires or ten seconds pass. On a timeout,
        /// the result constructed on the next line is returned unchanged and its ObjValue is still
        /// read.
        /// </summary>
        public FuncResult<AuthenticationSetting> LoadDataFromServer()
        {
            FuncResult<AuthenticationSetting> result = new FuncResult<AuthenticationSetting>();
            ManualResetEvent mre = new ManualResetEvent(false); // default is 'false' means that the state is 'Non-Signal'
            APIGroupAuthenticationSettings api = new APIGroupAuthenticationSettings();
            // The callback swaps in the server's result and then signals the waiting thread, which
            // may be a different thread.
            api.ActionCallback += exeResult =>
            {
                result = exeResult;
                mre.Set();
            };
            api.SendRequestToServer();

            mre.WaitOne(10 * 1000);
            authenticationSetting = result.ObjValue;
            // Only a non-null reply is mirrored into config. Auto change service password is not
            // part of it and keeps its locally stored value.
            if (authenticationSetting != null)
            {
                ConfigHelper.Instance.SetValue("ConfigHelper_DefaultMaxSpace", authenticationSetting.DefaultMaxSpace.ToString());
                ConfigHelper.Instance.SetValue("ConfigHelper_DefaultMaxDownloadBytes", authenticationSetting.DefaultMaxDownloadBytes.ToString());

                ConfigHelper.Instance.SetValue("ConfigHelper_AutoCreateSubUser", authenticationSetting.AutoCreateUser.ToString());
                ConfigHelper.Instance.SetValue("CacheCredentail", authenticationSetting.CacheCredential.ToString());
            }

            return result;
        }

        /// <summary>
        /// Independent of the instance fields: callers pass the values, which are sent as their
        /// ToString forms, so booleans go as True or False. Auto change service password is not
        /// sent. Waits up to ten seconds, like LoadDataFromServer.
        /// </summary>
        public static FuncResult<bool> SaveDataToServer(long defaultspace,long defaultdownloadbytes,bool iscachecredential,bool isautocreatesubuser)
        {
            FuncResult<bool> result = new FuncResult<bool>();
            ManualResetEvent mre = new ManualResetEvent(false); // default is 'false' means that the state is 'Non-Signal'
            APIGroupUpdateAuthenticationSettings api = new APIGroupUpdateAuthenticationSettings(defaultspace.ToString(),defaultdownloadbytes.ToString(), iscachecredential.ToString(), isautocreatesubuser.ToString());
            api.ActionCallback += exeResult =>
            {
                result = exeResult;
                mre.Set();
            };
            api.SendRequestToServer();

            mre.WaitOne(10 * 1000);
            return result;
        }

        /// <summary>
        /// Writes all five fields, including auto change service password, to local config and then
        /// lets VMBase finish. Nothing is sent to the server here.
        /// </summary>
        public override void SaveData()
        {
            ConfigHelper.Instance.SetValue("ConfigHelper_DefaultMaxSpace", defaultSpace.ToString());
            ConfigHelper.Instance.SetValue("ConfigHelper_DefaultMaxDownloadBytes", defaultDownloadBytes.ToString());
            ConfigHelper.Instance.SetValue("ConfigHelper_AutoCreateSubUser", isAutoCreateSubUser.ToString());
            ConfigHelper.Instance.SetValue("ConfigHelper_AutoChangeServicePassword", isAutoChangeServicePassword.ToString());
            ConfigHelper.Instance.SetValue("CacheCredentail", isCacheCredential.ToString());
            base.SaveData();
        }

        /// <summary>
        /// Assigns the backing fields without change notification and persists them only locally
        /// through SaveData.
        /// </summary>
        public void SaveDataSpace(long maxspace, long maxdownload, bool isautocreatesubuser, bool isautochangeServicePassword,bool iscachecredential)
        {
            defaultSpace = maxspace;
            defaultDownloadBytes = maxdownload;
            isAutoCreateSubUser = isautocreatesubuser;
            isAutoChangeServicePassword = isautochangeServicePassword;
            isCacheCredential = iscachecredential;
            SaveData();
        }

        #endregion load and save data 获取和保存数据

        #region method 常规方法

        public void StopService()
        {
            setStatus(AppRes.Stopped, AppRes.StopServiceSucceed, AppRes.StopServiceFailed);
        }
        public void StartService()
        {
            setStatus(AppRes.Start, AppRes.StartServiceSucceed, AppRes.StartServiceFailed);
        }

        /// <summary>
        /// Config is written before serviceState, so if SetValue throws, the in-memory state stays
        /// as it was and only the failure message appears. The stored value is the resource string
        /// itself, such as AppRes.Start, which DoLoadData later reads back from
        /// ConfigHelper_Status.
        /// </summary>
        private void setStatus(String status,string successmessage,string failedmessage)
        {
            try
            {
                ConfigHelper.Instance.SetValue("ConfigHelper_Status", status);
                serviceState = status;
                MessageBox.Show(successmessage);
            }
            catch
            {
                MessageBox.Show(failedmessage);
            }
        }

        private long defaultSpace;

        private long defaultDownloadBytes;

        private string serviceState;

        private bool isAutoCreateSubUser;

        private bool isAutoChangeServicePassword;

        private string landingPageUrl;

        /// <summary>
        /// Starts as true, but DoLoadData overwrites it from config with a fallback of false.
        /// </summary>
        private bool isCacheCredential = true;

        private AuthenticationSetting authenticationSetting;

        /// <summary>
        /// Fetches synchronously on first use and then caches the result. If the server returns
        /// null or empty, the next call tries again.
        /// </summary>
        public string GetLandingPageUrl()
        {
            if (String.IsNullOrEmpty(landingPageUrl))
            {
                landingPageUrl = APIUtil.Instance.APIGetGroupLandingPageSync().ObjValue;
            }

            return landingPageUrl;
        }

        #endregion method 常规方法
    }
}
