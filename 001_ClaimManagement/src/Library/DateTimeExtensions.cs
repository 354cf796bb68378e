using System;
using System.Globalization;

namespace Claim_Management.Library
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The date as the database stores a date with no time of day (yyyy-MM-dd, whatever the
        /// user's regional settings), for SQLite's date('...') in the report ranges.
        /// </summary>
        public static string ConvertToDbStringDateOnly(this DateTime date)
        {
            return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
    }
}
