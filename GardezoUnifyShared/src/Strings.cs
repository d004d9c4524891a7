using System;
using System.Collections.Generic;
using System.IO;

namespace Gardezo.UnifyShared
{
    /// <summary>
    /// Translates a key into English text from the string table that ships with this assembly.
    /// </summary>
    public static class Strings
    {
        private static readonly Lazy<Dictionary<string, string>> m_table = new Lazy<Dictionary<string, string>>(Load);

        /// <summary>
        /// The text for the key; a text that is no key comes back as it is.
        /// </summary>
        public static string T(string key)
        {
            return key != null && m_table.Value.TryGetValue(key, out string text) ? text : key;
        }

        private static Dictionary<string, string> Load()
        {
            var table = new Dictionary<string, string>();

            using (var stream = typeof(Strings).Assembly.GetManifestResourceStream("Gardezo.UnifyShared.Strings.txt"))
            using (var reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    int separator = line.IndexOf('=');
                    if (separator > 0 && !line.StartsWith("#"))
                    {
                        table[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim().Replace("\\n", "\n");
                    }
                }
            }

            return table;
        }
    }
}
