/*
 * Converts between dates and yyyyMMdd numbers, with 0 standing for "no date" in both directions.
 */
using System;
using System.Globalization;

namespace Dalririo.Ponto.Domain.Core.Extensions
{
    public static class DateTimeExtensions
    {
        public static DateTime? ToDateTime(this long data)
        {
            // Zero is rejected before parsing, and any number that is not a valid yyyyMMdd date,
            // such as one with month 13, fails TryParseExact; both cases return null.
            if (data != 0 && DateTime.TryParseExact(
                    data.ToString(),
                    "yyyyMMdd",
                    CultureInfo.CurrentCulture,
                    DateTimeStyles.None,
                    out var dataHora))
            {
                return dataHora;
            }

            return null;
        }

        /// <summary>
        /// Null maps to 0, so ToDateTime turns the result back into null.
        /// </summary>
        public static long ToLong(this DateTime? data)
        {
            if (!data.HasValue)
                return 0;

            return long.Parse(data.Value.ToString("yyyyMMdd"));
        }
    }
}
