/*
 * The settings of ADAgentService, read from the store that the desktop app writes (ConfigHelper),
 * under the keys it writes them with. The store is read again every few seconds; when anything in
 * it changed, this same instance, updated, is handed to the callback.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using TALRORO.Common.Util;

namespace TALRORO.ADAgentLibrary
{
    /// <summary>
    /// Loads every setting once in the constructor and records its token, then arms a one-shot
    /// timer that runs CheckChanges three seconds later. Each run reloads the store, compares the
    /// new token with the stored one and calls the callback only when they differ. The timer is
    /// re-armed at the end of each run rather than given a period, so runs never overlap. The
    /// static IsStopping flag, which the service also reads, ends the cycle: the next run disposes
    /// the timer instead of reloading.
    /// </summary>
    public class ServiceConfig
    {
        /// <summary>
        /// The delay before each reload. Because the period is Timeout.Infinite, the timer fires
        /// once each time it is armed.
        /// </summary>
        private const int CheckMilliseconds = 3000;

        /// <summary>
        /// This flag is static, so setting it stops the polling of any instance as well as the
        /// service loops that check it.
        /// </summary>
        public static bool IsStopping;

        private readonly Action<ServiceConfig> onChanged;
        private readonly Timer timer;
        private string token;

        public ServiceConfig(Action<ServiceConfig> onChanged)
        {
            this.onChanged = onChanged;
            Load();
            // The baseline token must be taken before the timer starts. Otherwise the first check
            // would compare against null and report a change.
            token = ToString();
            timer = new Timer(state => CheckChanges(), null, CheckMilliseconds, Timeout.Infinite);
        }

        public string GroupUsername { get; private set; }
        public string GroupUserPassword { get; private set; }
        public string DomainServer { get; private set; }
        public string DomainAdmin { get; private set; }
        public string DomainAdminPassword { get; private set; }
        public string Status { get; private set; }
        public bool IsAutoCreateSubUser { get; private set; }
        public bool IsAutoChangeServicePassword { get; private set; }
        public bool CacheCredential { get; private set; }
        public long MaxSpace { get; private set; }
        public long MaxDownloadBytes { get; private set; }

        /// <summary>
        /// A token of all the settings that changes when any of them does; the passwords are in
        /// it only as a hash.
        /// </summary>
        public override string ToString()
        {
            string secrets;
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(GroupUserPassword + "\n" + DomainAdminPassword));
                // Only the first 8 of the 32 hash bytes go into the token, as 16 hex digits. A
                // password change still alters the token, while its text holds only part of a
                // hash.
                secrets = BitConverter.ToString(hash, 0, 8).Replace("-", "");
            }
            return string.Join("|", GroupUsername, DomainServer, DomainAdmin, Status, IsAutoCreateSubUser, IsAutoChangeServicePassword,
                CacheCredential, MaxSpace, MaxDownloadBytes, secrets);
        }

        private void Load()
        {
            ConfigHelper config = ConfigHelper.Instance;
            GroupUsername = config.GetValue("ConfigHelper_TALROROGroupUserName");
            GroupUserPassword = config.GetValue("ConfigHelper_TALROROUserPassword");
            DomainServer = config.GetValue("ConfigHelper_DomainServer");
            DomainAdmin = config.GetValue("ConfigHelper_DomainAdmin");
            DomainAdminPassword = config.GetValue("ConfigHelper_DomainAdminPassword");
            Status = config.GetValue("ConfigHelper_Status");
            IsAutoCreateSubUser = StringUtil.StrToBool(config.GetValue("ConfigHelper_AutoCreateSubUser"), false);
            IsAutoChangeServicePassword = StringUtil.StrToBool(config.GetValue("ConfigHelper_AutoChangeServicePassword"), false);
            CacheCredential = StringUtil.StrToBool(config.GetValue("CacheCredentail"), false);
            // MaxSpace and MaxDownloadBytes come from ConfigHelper's defaults, not from keys in
            // the store.
            ConfigHelper.GetDefaultSettings(out long maxSpace, out long maxDownloadBytes);
            MaxSpace = maxSpace;
            MaxDownloadBytes = maxDownloadBytes;
        }

        private void CheckChanges()
        {
            if (IsStopping)
            {
                // Disposing without re-arming ends polling for good, so later changes in the store
                // go unnoticed.
                timer.Dispose();
                return;
            }
            try
            {
                Load();
                string newToken = ToString();
                if (newToken != token)
                {
                    token = newToken;
                    // Runs on the timer thread and passes this same instance, which Load has just
                    // updated.
                    onChanged(this);
                }
            }
            catch (Exception ex)
            {
                // A failed load or callback is only logged, and polling continues.
                LogUtil.LogError(ex);
            }
            // Re-armed after the work, even after an exception, so the next check starts three
            // seconds after this one ends.
            timer.Change(CheckMilliseconds, Timeout.Infinite);
        }
    }
}
