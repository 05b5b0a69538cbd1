/*
 * Static helpers for demo files: checking a path's extension against the ET_DEMO_EXT list,
 * stripping characters from names so they can serve as file names, and removing two-character ^ or
 * $ sequences from game text. The class holds no state besides its public static fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using ManagedDemoReader;

namespace MediaManager.Core
{
    public class Library
    {
        public static string[] ET_DEMO_EXT = new string[] { ".dm_84", ".dm_83", ".tv_84" };
        public static string[] Q3_DEMO_EXT = new string[] { ".dm_68" };
        public static string[] RTCW_DEMO_EXT = new string[] { };

        public static string DemoDevider = "%";
        public static string DemoIdent = "$";
        
        public static bool IsValidFilePath(string ext)
        {
            // Only the extension is compared, lower-cased, so "x.DM_84" matches. Only ET_DEMO_EXT
            // is searched, not the Q3 or RTCW lists.
            ext = Path.GetExtension(ext);
            List<string> allDemExts = new List<string>();
            allDemExts.AddRange(ET_DEMO_EXT);
            foreach (String e in allDemExts)
            {
                if (ext.ToLower().Equals(e))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsETDemo(string ext)
        {
            // Same test as IsValidFilePath.
            ext = Path.GetExtension(ext);
            List<string> allDemExts = new List<string>();
            allDemExts.AddRange(ET_DEMO_EXT);
            foreach (String e in allDemExts)
            {
                if (ext.ToLower().Equals(e))
                {
                    return true;
                }
            }
            return false;
        }

        public static string MakeValidPath(string name)
        {
            // Separators and reserved characters are dropped, while spaces and semicolons become
            // underscores, e.g. "a b:c;d" gives "a_bc_d".
            name = name.Replace("\\", "").Replace("/", "").Replace(":", "").Replace(" ", "_").Replace("*", "").Replace("<", "").Replace(">", "").Replace("|", "").Replace("?", "").Replace("(", "").Replace(")", "").Replace("[", "").Replace("]", "").Replace("@", "").Replace(";", "_").Replace("\"", "");
            
            return name;
        }

        public static string RemoveColorCodes(String gameText)
        {
            if (gameText == null)
                return string.Empty;

            // The text is trimmed first, then each ^ or $ is removed together with the one
            // character after it, e.g. "^1Name^7" gives "Name".
            return Regex.Replace(gameText.Trim(), @"(\^\D)|(\$\D)|(\^\d)|(\$\d)", string.Empty);
        }
    }
}
