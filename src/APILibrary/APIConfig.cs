/*
 * Holds process-wide values for the API layer: a user-agent string, the OS platform and the
 * runtime version. Each is built on first read, cached in a static field and can be replaced
 * through its setter. It also holds credentials that any code can set but only this assembly can
 * read.
 */
using System;
using TALRORO.WindowsPhoneDataEntities.MOD;
using TALRORO.Common.Util;

namespace TALRORO.APILibrary
{
    public static class APIConfig
    {
        static string userAgent = "";
        public static string UserAgent
        {
            get
            {
                // An empty string counts as unset, so assigning "" makes the next read rebuild the
                // value.
                if (string.IsNullOrEmpty(userAgent))
                {
                    try
                    {
                        // GetEntryAssembly can return null in some hosts, so the library's own
                        // assembly is used instead.
                        System.Reflection.Assembly assembly = System.Reflection.Assembly.GetEntryAssembly();
                        if (assembly == null)
                            assembly = System.Reflection.Assembly.GetExecutingAssembly();
                        string AssName = assembly.GetName().Name;
                        string AssVersion = assembly.GetName().Version.ToString(4);
                        userAgent = AssName + " " + AssVersion + "-WellaNo Foundation API;" + System.Environment.OSVersion.Platform.ToString() + "  [Version " + System.Environment.OSVersion.Version + "]" + (System.Environment.Is64BitOperatingSystem ? " 64bit" : " 32bit") + ";" + UriUtil.EscapeDataString(System.Environment.MachineName);
                    }
                    catch
                    {
                        // Any failure while building the string yields this fixed text. Because it
                        // is non-empty, it stays cached.
                        userAgent = "WellaNo Foundation API";
                    }
                }
                return APIConfig.userAgent;
            }
            set { userAgent = value; }
        }

        static string xOS;
        public static string XOS
        {
            get
            {
                // Same lazy pattern as UserAgent: an empty or null value is recomputed on read.
                if (string.IsNullOrEmpty(xOS))
                {
                    xOS = System.Environment.OSVersion.Platform.ToString();
                }
                return xOS;
            }
            set { xOS = value; }
        }

        static string xDotNetVersion;
        public static string XDotNetVersion
        {
            get
            {
                if (string.IsNullOrEmpty(xDotNetVersion))
                {
                    xDotNetVersion = System.Environment.Version.ToString();
                }
                return xDotNetVersion;
            }
            set { xDotNetVersion = value; }
        }

        public static string UserName { internal get; set; }

        public static string UserPassword { internal get; set; }

    }
}
