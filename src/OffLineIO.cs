using System;
using System.Collections.Generic;

namespace LANNOTRA
{
    /// <summary>
    /// Offline store of module settings, in memory, keyed by slot (-1 for a standalone module)
    /// and entry name. An entry is the command's lead character in hex, the command body, the
    /// reply's lead character in hex and a flag, e.g. "40P00000123421F".
    /// </summary>
    public static class OffLineIO
    {
        private static readonly List<string> entries = new List<string>();
        private static readonly Dictionary<string, int> index = new Dictionary<string, int>();

        /// <summary>
        /// Stores a setting; returns the success reply "!AA".
        /// </summary>
        public static string SetCmd(CIO io, short netAddress, short slot, ref int keep, string leadHex, string name, string body)
        {
            string replyHex = (leadHex == "23") ? "3E" : "21";   // '#' is answered with '>', the others with '!'
            UpdateCmd(io, netAddress, slot, ref keep, name, leadHex + body + replyHex + "F");
            return string.Format("!{0:X2}", netAddress);
        }

        /// <summary>
        /// Returns the stored entry ("" when none) and its index (-1 when none).
        /// </summary>
        public static string GetCmd(short slot, string name, ref int keep)
        {
            lock (entries)
            {
                if (!index.TryGetValue(slot + ":" + name, out keep))
                {
                    keep = -1;
                    return string.Empty;
                }
                return entries[keep];
            }
        }

        /// <summary>
        /// Stores a whole entry under its name.
        /// </summary>
        public static string UpdateCmd(CIO io, short netAddress, short slot, ref int keep, string name, string entry)
        {
            lock (entries)
            {
                string key = slot + ":" + name;
                if (index.TryGetValue(key, out keep))
                    entries[keep] = entry;
                else
                {
                    keep = entries.Count;
                    entries.Add(entry);
                    index[key] = keep;
                }
                return string.Format("!{0:X2}", netAddress);
            }
        }
    }
}
