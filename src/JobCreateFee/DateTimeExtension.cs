/*
 * Extension methods on DateTime that produce Unix-epoch timestamps and compact time strings, and
 * snap a date to the start or end of its day, week or month. Weeks run from Monday (1) to Sunday
 * (7), and the week and month helpers return values at midnight.
 */
using System;

namespace JobCreateFee
{
    public static class DateTimeExtension
    {
        /*************时间戳***************/

        public static long ToTimeStampSeconds(this DateTime datetime)
        {
            // Converts to UTC first, treating an unspecified Kind as local, then rounds with
            // Math.Round's default round-half-to-even rule, so 2.5 seconds gives 2.
            return (long)Math.Round((datetime.ToUniversalTime() - new DateTimeOffset(1970, 1, 1, 0, 0, 0, TimeSpan.Zero)).TotalSeconds);
        }

        public static long ToTimeStampMilliSeconds(this DateTime datetime)
        {
            return (long)Math.Round((datetime.ToUniversalTime() - new DateTimeOffset(1970, 1, 1, 0, 0, 0, TimeSpan.Zero)).TotalMilliseconds);
        }

        public static long ToTimeStamp(this DateTime datetime)
        {
            return ToTimeStampSeconds(datetime);
        }

        public static string ToTimeStr(this DateTime datetime)
        {
            // Gives 18 digits: year through seconds, followed by four digits of fractional second.
            return datetime.ToString("yyyyMMddHHmmssffff");
        }

        /*************时间范围***************/

        public static bool IsValidTime(this DateTime dateTime)
        {
            // Only the date part is compared, against midnight of the epoch day parsed from text
            // in the current culture.
            if (dateTime.Date >= DateTime.Parse("1970-1-1"))
                return true;
            else
                return false;
        }

        public static DateTime GetDayStartTime(this DateTime dateTime)
        {
            return dateTime.Date;
        }

        public static DateTime GetDateEndTime(this DateTime dateTime)
        {
            //取当前天的时间再加一天后减1秒
            return dateTime.Date.AddDays(1).AddSeconds(-1);
        }

        public static DateTime GetWeekStartTime(this DateTime dateTime)
        {
            return dateTime.GetWeekOfDayTime(1);
        }

        public static DateTime GetWeekEndTime(this DateTime dateTime)
        {
            return dateTime.GetWeekOfDayTime(7);
        }

        /// <summary>
        /// 获取周几的时间
        /// </summary>
        /// <param name="Day">1-7</param>
        public static DateTime GetWeekOfDayTime(this DateTime dateTime, int Day)
        {
            // Sunday maps to 7 so the week runs from Monday 1 to Sunday 7. A Day below 1 clamps to
            // Monday, and a Day above 7 keeps the current day. For a Wednesday (3), Day 1
            // subtracts 2 days to reach Monday, and Day 7 subtracts -4, adding 4 to reach Sunday.
            int dayOfWeek = dateTime.DayOfWeek == DayOfWeek.Sunday ? 7 : Convert.ToInt32(dateTime.DayOfWeek);
            if (Day < 1)
                Day = 1;
            if (Day > 7)
                Day = dayOfWeek;
            return dateTime.Subtract(new TimeSpan(dayOfWeek - Day, 0, 0, 0)).Date;
        }

        public static DateTime GetMonthStartTime(this DateTime dateTime)
        {
            return new DateTime(dateTime.Year, dateTime.Month, 1).Date;
        }

        public static DateTime GetMonthEndTime(this DateTime dateTime)
        {
            var date = GetMonthStartTime(dateTime);
            // The first of the next month minus one day gives the last day of this month at
            // midnight, so month lengths and leap years come out right.
            return date.AddMonths(1).AddDays(-1);
        }

    }
}
