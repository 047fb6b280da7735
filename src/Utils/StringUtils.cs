using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace GALVAFEN.Utils
{
    class StringUtils
    {
        public static string[] Split(string Data)
        {
            // Returns each msgtype object in the order received; text between them is dropped.
            Regex rgx = new Regex("\\{\"msgtype.+?(?:\"\\})+");
            return rgx.Matches(Data).Cast<Match>().Select(m => m.Value).ToArray();
        }

        public static string SubMinString(string data, int MaxChar)
        {
            return data.Substring(0, Math.Min(data.Length, MaxChar));
        }
    }
}
