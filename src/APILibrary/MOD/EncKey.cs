/*
 * Stores encryption keys as one main key plus a list of history keys. AddKey routes each key by
 * its type. MainKey returns the stored value or, when that is empty, looks for a main-type entry
 * in the list and caches what it finds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace TALRORO.APILibrary.MOD
{
    public class EncKey
    {
        public string key { get; set; }
        public EncKeyType KeyType { get; set; }
    }

    public class EncKeys
    {
        public string MainKey
        {
            get
            {
                if (!string.IsNullOrEmpty(this.mainKey)) return this.mainKey;
                var mKey = this.keys.FirstOrDefault(a => a.KeyType == EncKeyType.MainEncKey);
                // When no main-type entry exists, an empty string is cached and returned.
                if (mKey == null) this.mainKey = string.Empty;
                else this.mainKey = mKey.key;
                return this.mainKey;
            }
            set
            {
                this.mainKey = value;
            }
        }

        public List<string> HistoryKeys
        {
            get
            {
                // Builds a new list on each read, so changing it does not alter the stored keys.
                return this.keys.Select(a => a.key).ToList();
            }
        }

        List<EncKey> keys = new List<EncKey>();
        string mainKey = string.Empty;

        /// <summary>
        /// A main-type key replaces MainKey, a history key is appended with duplicates kept, and
        /// any other type is ignored.
        /// </summary>
        public void AddKey(EncKey key)
        {
            if (key.KeyType == EncKeyType.MainEncKey)
            {
                this.MainKey = key.key;
            }
            else if (key.KeyType == EncKeyType.History)
            {
                this.keys.Add(key);
            }
        }

        public Func<string> RequireUserEnterEncKey { get; set; }
    }
}
