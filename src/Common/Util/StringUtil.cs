/*
 * Conversions of the text that the cloud service and Active Directory send, with a fallback for
 * what can't be read, and the formats the windows show sizes and amounts in.
 */
using System;
using System.Globalization;

namespace TALRORO.Common.Util
{
    public static class StringUtil
    {
        private static readonly string[] sizeUnits = { "B", "KB", "MB", "GB", "TB", "PB" };

        public static int StrToInt(object value, int defaultValue)
        {
            int result;
            return value != null && int.TryParse(value.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public static long StrToLong(object value, long defaultValue = 0)
        {
            long result;
            return value != null && long.TryParse(value.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public static double StrToDouble(string value, double defaultValue)
        {
            double result;
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        /// <summary>
        /// "True"/"False" in any case, or a number where anything but 0 is true.
        /// </summary>
        public static bool StrToBool(object value, bool defaultValue)
        {
            if (value == null)
            {
                return defaultValue;
            }
            bool result;
            if (bool.TryParse(value.ToString().Trim(), out result))
            {
                return result;
            }
            long number;
            return long.TryParse(value.ToString().Trim(), out number) ? number != 0 : defaultValue;
        }

        /// <summary>
        /// A UTC time from AD's generalized time ("20261218093352.0Z") or from the service's date
        /// text; DateTime.MinValue when it can't be read.
        /// </summary>
        public static DateTime StrToDate(string value)
        {
            DateTime result;
            if (string.IsNullOrEmpty(value))
            {
                return DateTime.MinValue;
            }
            DateTimeStyles styles = DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal;
            if (DateTime.TryParseExact(value.Trim(), new[] { "yyyyMMddHHmmss.f'Z'", "yyyyMMddHHmmss'Z'" }, CultureInfo.InvariantCulture, styles, out result)
                || DateTime.TryParse(value, CultureInfo.InvariantCulture, styles, out result))
            {
                return result;
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// The size, counted in the given unit, in the largest unit that keeps it at 1 or more.
        /// </summary>
        public static string FormatSize(long size, string unit = "B")
        {
            int index = Math.Max(0, Array.IndexOf(sizeUnits, unit.ToUpperInvariant()));
            double value = size;
            while (Math.Abs(value) >= 1024 && index < sizeUnits.Length - 1)
            {
                value /= 1024;
                index++;
            }
            return FormatCurrency(value, 2) + " " + sizeUnits[index];
        }

        public static string FormatCurrency(double value, int decimals)
        {
            return Math.Round(value, decimals).ToString("0." + new string('#', decimals), CultureInfo.InvariantCulture);
        }
    }
}
