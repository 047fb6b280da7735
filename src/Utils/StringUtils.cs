using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace GALVAFEN.Utils
{
    class StringUtils
    {
        public static string[] Split(string Data)
        {
            // Split returns the text between matches. The matched msgtype objects are dropped
            // because the group is non-capturing.
            Regex rgx = new Regex("\\{\"msgtype.+?(?:\"\\})+");
            return rgx.Split(Data);
        }

        public static string SubMinString(string data, int MaxChar)
        {
            return data.Substring(0, Math.Min(data.Length, MaxChar));
        }
    }
}
