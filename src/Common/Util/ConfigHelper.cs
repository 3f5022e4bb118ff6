/*
 * The machine-wide settings store that the desktop app writes and the Windows service reads: one
 * XML file at DictUtil.SettingsFilePath of <add key="" value=""/> entries. Every read goes to the
 * file, so a value written by one instance or process is seen by every other.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace TALRORO.Common.Util
{
    public class Singleton<T> where T : new()
    {
        private static readonly Lazy<T> instance = new Lazy<T>(() => new T());

        public static T Instance
        {
            get { return instance.Value; }
        }
    }

    public class ConfigHelper
    {
        private static readonly object fileLock = new object();

        public static ConfigHelper Instance
        {
            get { return Singleton<ConfigHelper>.Instance; }
        }

        /// <summary>
        /// The value stored under the key, or "" when there is none.
        /// </summary>
        public string GetValue(string key)
        {
            XElement entry = FindEntry(Load(), key);
            return entry == null ? "" : (string)entry.Attribute("value");
        }

        public void SetValue(string key, string value)
        {
            lock (fileLock)
            {
                XDocument doc = Load();
                XElement entry = FindEntry(doc, key);
                if (entry == null)
                {
                    entry = new XElement("add", new XAttribute("key", key));
                    doc.Root.Add(entry);
                }
                entry.SetAttributeValue("value", value ?? "");
                Directory.CreateDirectory(Path.GetDirectoryName(DictUtil.SettingsFilePath));
                doc.Save(DictUtil.SettingsFilePath);
            }
        }

        /// <summary>
        /// The quotas that new sub-users get, as last saved from the authentication settings.
        /// </summary>
        public static void GetDefaultSettings(out long space, out long downloadBytes)
        {
            space = StringUtil.StrToLong(Instance.GetValue("ConfigHelper_DefaultMaxSpace"), 0);
            downloadBytes = StringUtil.StrToLong(Instance.GetValue("ConfigHelper_DefaultMaxDownloadBytes"), 0);
        }

        private static XElement FindEntry(XDocument doc, string key)
        {
            return doc.Root.Elements("add").FirstOrDefault(e => (string)e.Attribute("key") == key);
        }

        private static XDocument Load()
        {
            lock (fileLock)
            {
                if (File.Exists(DictUtil.SettingsFilePath))
                {
                    return XDocument.Load(DictUtil.SettingsFilePath);
                }
                return new XDocument(new XElement("settings"));
            }
        }
    }

    /// <summary>
    /// The settings of the signed-in account, kept in the same store.
    /// </summary>
    public static class WebDAVConfigHelper
    {
        public static ConfigHelper Singleton
        {
            get { return ConfigHelper.Instance; }
        }
    }
}
