/*
 * Appends timestamped lines to info.log (information, performance, trace) and err.log (errors) in
 * the log root. The root is the folder of the settings store until SetLogRoot names another.
 */
using System;
using System.IO;

namespace TALRORO.Common.Util
{
    public static class LogUtil
    {
        private static readonly object fileLock = new object();
        private static string logRoot;

        public static bool IsEnabled = true;
        public static string LogHeader = "";

        public static void SetLogRoot(string dir)
        {
            logRoot = dir;
        }

        public static string GetLogRoot()
        {
            return string.IsNullOrEmpty(logRoot) ? Path.GetDirectoryName(DictUtil.SettingsFilePath) : logRoot;
        }

        public static void LogInfo(string message)
        {
            Write("info.log", "INFO", message);
        }

        public static void LogPerf(string message)
        {
            Write("info.log", "PERF", message);
        }

        public static void Trace(string message)
        {
            Write("info.log", "TRACE", message);
        }

        public static void Trace(Exception ex)
        {
            Write("info.log", "TRACE", ex.ToString());
        }

        public static void LogError(string message)
        {
            Write("err.log", "ERROR", message);
        }

        public static void LogError(Exception ex)
        {
            Write("err.log", "ERROR", ex.ToString());
        }

        private static void Write(string fileName, string level, string message)
        {
            if (!IsEnabled)
            {
                return;
            }
            try
            {
                lock (fileLock)
                {
                    string root = GetLogRoot();
                    Directory.CreateDirectory(root);
                    File.AppendAllText(Path.Combine(root, fileName), string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}{4}",
                        DateTime.Now, level, LogHeader, message, Environment.NewLine));
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
