/*
 * Holds the directory server address, administrator name and password, reading them from
 * application configuration through ConfigHelper under three fixed keys and writing them back the
 * same way. The SaveData overloads chain into one another, so every save writes all three keys and
 * then runs the base save. The static TestDomainServer tries to open a directory connection with
 * the given credentials and turns any failure into a result flag and message instead of an
 * exception.
 */
using TALRORO.Common.ActiveDirectory;
using TALRORO.Common.Util;
using TALRORO.WindowsPhoneDataEntities.MOD;
using System;

namespace TALRORO.ADAgent.ViewModels
{
    public class VMDomainServer : TALRORO.WindowsPhoneDataEntities.MOD.VMBase
    {
        private string server;
        private string administrator;
        private string password;

        public VMDomainServer() { }

        public VMDomainServer(EventHandler eventloaded = null)
            : base(eventloaded)
        { }
        public string Server
        {
            get { return this.server; }
            set
            {
                base.SetProperty(ref this.server, value);
            }
        }

        public string Administrator
        {
            get { return this.administrator; }
            set
            {
                base.SetProperty(ref this.administrator, value);
            }
        }

        public string Password
        {
            get { return this.password; }
            set
            {
                base.SetProperty(ref this.password, value);
            }
        }

        /// <summary>
        /// Assigns the backing fields directly rather than through the property setters, so
        /// SetProperty is not called for the loaded values.
        /// </summary>
        protected override void DoLoadData()
        {
            this.server = Singleton<ConfigHelper>.Instance.GetValue("ConfigHelper_DomainServer");
            this.administrator = Singleton<ConfigHelper>.Instance.GetValue("ConfigHelper_DomainAdmin");
            this.password = Singleton<ConfigHelper>.Instance.GetValue("ConfigHelper_DomainAdminPassword");
        }

        public override void SaveData()
        {
            Singleton<ConfigHelper>.Instance.SetValue("ConfigHelper_DomainServer", this.server);
            Singleton<ConfigHelper>.Instance.SetValue("ConfigHelper_DomainAdmin", this.administrator);
            Singleton<ConfigHelper>.Instance.SetValue("ConfigHelper_DomainAdminPassword", this.password);
            base.SaveData();
        }

        public void SaveData(string psd)
        {
            this.password = psd;
            this.SaveData();
        }

        /// <summary>
        /// Sets server and administrator, then goes through SaveData(psd), which sets the password
        /// and writes all three keys.
        /// </summary>
        public void SaveData(string ser, string admin, string psd)
        {
            server = ser;
            administrator = admin;
            SaveData(psd);
        }

        /// <summary>
        /// On success ObjValue holds the connected ActiveDirectoryAPI, so the caller can reuse it.
        /// Any exception from the constructor yields Result false with its message in Description.
        /// </summary>
        public static FuncResult<ActiveDirectoryAPI> TestDomainServer(string ser, string admin, string psd)
        {
            FuncResult<ActiveDirectoryAPI> result = new FuncResult<ActiveDirectoryAPI>();
            try
            {
                ActiveDirectoryAPI adAPI = new ActiveDirectoryAPI(ser, admin, psd, true);
                result.Result = true;
                result.ObjValue = adAPI;
            }
            catch (Exception ex)
            {
                result.Result = false;
                result.Description = ex.Message;
            }
            return result;
        }
    }
}
