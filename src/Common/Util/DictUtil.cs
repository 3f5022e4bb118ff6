/*
 * Where the settings store lives, the client's message texts by key, and settings read with a
 * default.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace TALRORO.Common.Util
{
    public static class DictUtil
    {
        private static readonly Dictionary<string, string> resources = new Dictionary<string, string>()
        {
            { "API.Error", "The request failed." },
            { "API.LogonFailed", "The user name or password is incorrect." },
            { "API.LogonRequire", "Please sign in first." },
            { "API.Network.Error", "The network is not available. Please check your connection and try again." },
            { "API.NotActivated", "This account is not activated yet." },
            { "API.NotLogOn", "You are not signed in, or your session has expired." },
            { "API.NoSpace", "There is not enough space." },
            { "API.OperationFailed", "The operation failed." },
            { "API.Permission", "You do not have permission to do this." },
            { "API.ServerUnknowError", "The server returned an unknown error." },
            { "API.Successful", "Successful." },
            { "API.UnknowError", "An unknown error occurred." },
        };

        public static string SettingsFilePath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "WellaNo", "ADAgent", "settings.xml");
            }
        }

        /// <summary>
        /// The text for a message key, or null when there is none.
        /// </summary>
        public static string GetResource(string key)
        {
            string value;
            return resources.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>
        /// A value from the settings store, or the default when it is not set.
        /// </summary>
        public static string GetValueWithDefault(string key, string defaultValue)
        {
            string value = ConfigHelper.Instance.GetValue(key);
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }
    }
}
