/*
 * A message between the cloud and the agent: a command, then key=value pairs, all separated by
 * "~^~". Keys and values are URI-escaped, so any text, the separator included, survives
 * Parse(GetMessage()).
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TALRORO.ADAgentLibrary
{
    public class ADAuthMessage
    {
        public const string Separator = "~^~";

        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public ADAuthMessage()
        {
        }

        public ADAuthMessage(string command)
        {
            Command = command;
        }

        public string Command { get; private set; }

        /// <summary>
        /// Reads a message; false, with nothing taken, when it has no command or a part is no
        /// key=value pair.
        /// </summary>
        public bool Parse(string message)
        {
            string[] parts = (message ?? "").Split(new[] { Separator }, StringSplitOptions.None);
            if (parts[0].Trim() == "" || parts.Skip(1).Any(p => p.IndexOf('=') <= 0))
            {
                return false;
            }
            Command = parts[0].Trim();
            values.Clear();
            foreach (string part in parts.Skip(1))
            {
                int index = part.IndexOf('=');
                values[Uri.UnescapeDataString(part.Substring(0, index))] = Uri.UnescapeDataString(part.Substring(index + 1));
            }
            return true;
        }

        /// <summary>
        /// The value under the key, or "" when the message has none.
        /// </summary>
        public string GetValue(string key)
        {
            string value;
            return values.TryGetValue(key, out value) ? value : "";
        }

        public void PutMsgValue(string key, string value)
        {
            values[key] = value ?? "";
        }

        public string GetMessage()
        {
            return Command + string.Concat(values.Select(v => Separator + Uri.EscapeDataString(v.Key) + "=" + Uri.EscapeDataString(v.Value)));
        }
    }
}
