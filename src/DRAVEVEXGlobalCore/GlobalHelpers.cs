/*
 * Every converter first passes its input through SafeString, so null and DBNull become empty text
 * before any parsing. Integer and date parsing use the invariant culture, so the results do not
 * change with the server's locale.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace DRAVEVEXGlobalCore
{
    /// <summary>
    /// Conversions that never throw: null, DBNull and text that does not parse give the type's
    /// empty value.
    /// </summary>
    public class GlobalHelpers
    {
        public static String SafeString(object objValue)
        {
            if (null == objValue || objValue is DBNull)
                return "";

            return objValue.ToString();
        }

        public static Int32 SafeInt(object objValue)
        {
            Int32 iRet = 0;
            // Surrounding spaces are trimmed, and a failed parse leaves 0. For example, " 42 "
            // gives 42, while "4.2" or "99999999999" (overflow) gives 0.
            Int32.TryParse(SafeString(objValue).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out iRet);
            return iRet;
        }

        public static Boolean SafeBool(object objValue)
        {
            Boolean bRet = false;
            // Parsing is case-insensitive and accepts only true or false, so "1" or "yes" gives
            // false.
            Boolean.TryParse(SafeString(objValue).Trim(), out bRet);
            return bRet;
        }

        public static DateTime SafeDateTime(object objValue)
        {
            // A boxed DateTime is returned as it is, so its time of day is not cut down by a round
            // trip through text.
            if (objValue is DateTime)
                return (DateTime)objValue;

            DateTime dtRet = DateTime.MinValue;
            DateTime.TryParse(SafeString(objValue).Trim(), CultureInfo.InvariantCulture, DateTimeStyles.None, out dtRet);
            return dtRet;
        }

        public static String ReplaceStringCaseInsensitive(String strSource, String strFind, String strReplace)
        {
            // Each "$" in the replacement is doubled so Regex writes it literally: a replacement
            // of "a$1" is written as "a$1" rather than as group 1.
            return Regex.Replace(SafeString(strSource), Regex.Escape(strFind), SafeString(strReplace).Replace("$", "$$"), RegexOptions.IgnoreCase);
        }
    }
}
