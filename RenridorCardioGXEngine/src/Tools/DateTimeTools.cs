/*
 * Static helpers for DateTime. They test a time or a period against another period, strictly or
 * with bounds included, and compare values while ignoring anything below whole seconds. They also
 * convert between DateTime and integer yyyyMMdd dates with tenth-second or fractional-second
 * times, and parse time and date strings.
 */
using System;
using System.Text.RegularExpressions;

namespace Renridor.CardioGX.Engine.Tools
{
    public static class DateTimeTools
    {
        /// <summary>
        /// Matches a trailing UTC offset such as +02:00.
        /// </summary>
        private static Regex _timeZoneRegex = new Regex(@"[+-]\d\d:\d\d$");

        /// <summary>
        /// Strict: a time equal to either bound counts as outside.
        /// </summary>
        public static bool Between(DateTime lDateTime, DateTime rDateTime, DateTime dateTime)
        {
            return (DateTime.Compare(lDateTime, dateTime) < 0) &&
                   (DateTime.Compare(rDateTime, dateTime) > 0);
        }
        public static bool BetweenInc(DateTime lDateTime, DateTime rDateTime, DateTime dateTime)
        {
            return (DateTime.Compare(lDateTime, dateTime) <= 0) &&
                   (DateTime.Compare(rDateTime, dateTime) >= 0);
        }
        /// <summary>
        /// Returns true when the periods overlap at all, bounds included. The first branch catches
        /// either contained bound lying inside the containing period; the second catches a
        /// contained period that covers the containing one. With containing 10–20, the periods 5–12
        /// and 5–25 give true, and 21–30 gives false.
        /// </summary>
        public static bool Contain(DateTime lDateTimeContains, DateTime rDateTimeContains, DateTime lDateTimeContained, DateTime rDateTimeContained)
        {
            if( !( (DateTime.Compare(lDateTimeContains, lDateTimeContained) > 0 || DateTime.Compare(rDateTimeContains, lDateTimeContained) < 0 ) &&    
                (DateTime.Compare(lDateTimeContains, rDateTimeContained) > 0 || DateTime.Compare(rDateTimeContains, rDateTimeContained) < 0)     ) )
            {
                return true;
            }
            else return (DateTime.Compare(lDateTimeContains, lDateTimeContained) >= 0) &&
                        (DateTime.Compare(rDateTimeContains, rDateTimeContained) <= 0);
        }

        public enum Attitude
        {
            None,
            Cross,
            Include,
        }

        /// <summary>
        /// Cross when either bound of the second period lies strictly inside the first. Include,
        /// checked afterward and overriding Cross, when both bounds of one period lie strictly
        /// inside the other. With period 1 at 10–20: 15–25 is Cross, 12–18 and 5–25 are Include,
        /// and 10–20 itself is None because equal bounds don't count.
        /// </summary>
        public static Attitude PeriodsAttitude(DateTime begin1, DateTime end1, DateTime begin2, DateTime end2)
        {
            Attitude attitude = Attitude.None;

            if ((Between(begin1, end1, begin2))
                  || (Between(begin1, end1, end2)))
            {
                attitude = Attitude.Cross;
            }
            if (((Between(begin1, end1, begin2))
                   && (Between(begin1, end1, end2)))
                   || ((Between(begin2, end2, begin1))
                   && (Between(begin2, end2, end1))))
            {
                attitude = Attitude.Include;
            }
            return attitude;
        }

        /// <summary>
        /// Same as PeriodsAttitude with bounds included, so identical periods give Include and
        /// 10–20 against 20–30 gives Cross.
        /// </summary>
        public static Attitude PeriodsAttitudeIncLimits(DateTime begin1, DateTime end1, DateTime begin2, DateTime end2)
        {
            Attitude attitude = Attitude.None;

            if ((BetweenInc(begin1, end1, begin2))
                  || (BetweenInc(begin1, end1, end2)))
            {
                attitude = Attitude.Cross;
            }
            if (((BetweenInc(begin1, end1, begin2))
                   && (BetweenInc(begin1, end1, end2)))
                   || ((BetweenInc(begin2, end2, begin1))
                   && (BetweenInc(begin2, end2, end1))))
            {
                attitude = Attitude.Include;
            }
            return attitude;
        }

        /// <summary>
        /// A missing value sorts before any value, and two missing values are equal. Milliseconds
        /// are ignored, so 12:00:00.100 and 12:00:00.900 compare as 0.
        /// </summary>
        public static int CompareDateTime(DateTime? dtDate1, DateTime? dtDate2)
        {
            if (!dtDate1.HasValue && !dtDate2.HasValue)
            {
                return 0;
            }
            else if (!dtDate1.HasValue)
            {
                return -1;
            }
            else if (!dtDate2.HasValue)
            {
                return 1;
            }
            else if ((dtDate1.Value.Date == dtDate2.Value.Date) &&
                    (dtDate1.Value.Hour == dtDate2.Value.Hour) &&
                    (dtDate1.Value.Minute == dtDate2.Value.Minute) &&
                    (dtDate1.Value.Second == dtDate2.Value.Second))
            {
                return 0;
            }
            else if ((dtDate1.Value.Date > dtDate2.Value.Date) ||
                    ((dtDate1.Value.Date == dtDate2.Value.Date) &&
                    (dtDate1.Value.Hour * 3600 + dtDate1.Value.Minute * 60 + dtDate1.Value.Second > dtDate2.Value.Hour * 3600 + dtDate2.Value.Minute * 60 + dtDate2.Value.Second)))
            {
                return 1;
            }
            return -1;
        }

        /// <summary>
        /// Compares by date, then by seconds of the day, ignoring milliseconds; LessOrEqualDateTime
        /// below works the same way.
        /// </summary>
        public static bool MoreOrEqualDateTime(DateTime dateTime1, DateTime dateTime2)
        {
            if (dateTime1.Date > dateTime2.Date)
            {
                return true;
            }
            else if (dateTime1.Date == dateTime2.Date)
            {
                if (dateTime1.Hour * 3600 + dateTime1.Minute * 60 + dateTime1.Second >= dateTime2.Hour * 3600 + dateTime2.Minute * 60 + dateTime2.Second)
                {
                    return true;
                }
            }
            return false;
        }
        public static bool LessOrEqualDateTime(DateTime dateTime1, DateTime dateTime2)
        {
            if (dateTime1.Date < dateTime2.Date)
            {
                return true;
            }
            else if (dateTime1.Date == dateTime2.Date)
            {
                if (dateTime1.Hour * 3600 + dateTime1.Minute * 60 + dateTime1.Second <= dateTime2.Hour * 3600 + dateTime2.Minute * 60 + dateTime2.Second)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Packs the date as yyyyMMdd digits: year Y, month 3, day 7 gives Y*10000 + 307. The time
        /// of day is dropped.
        /// </summary>
        public static int DateTimeToRenridor(DateTime dateTime)
        {
            return (dateTime.Year * 10000 + dateTime.Month * 100 + dateTime.Day);
        }


        /// <summary>
        /// renridorDate is yyyymmdd. renridorTime is counted in tenths of a second. When renridorDate is
        /// null, year, month and day stay 0 and the DateTime constructor throws.
        /// </summary>
        public static DateTime RenridorToDateTime(int? renridorDate, int? renridorTime)
        {
            int year = 0;
            int month = 0;
            int day = 0;
            int hour = 0;
            int minute = 0;
            int second = 0;
            int msecond = 0;

            if (renridorDate.HasValue)
            {
                year = renridorDate.Value / 10000;
                month = renridorDate.Value % 10000 / 100;
                day = renridorDate.Value % 100;
            }
            if (renridorTime.HasValue)
            {
                // For 37254 tenths, the last digit gives 400 ms. Dividing by 10 leaves 3725.4,
                // whose whole part mod 60 gives 5 s. Dividing by 60 gives 62.09, so 2 min, and
                // dividing by 60 again leaves 1 h. At 864000 tenths or more the hour passes 23 and
                // the constructor throws.
                double intervalTemp = renridorTime.Value;
                msecond = 100 * ((int)intervalTemp % 10);
                intervalTemp = intervalTemp / 10;
                second = (int)intervalTemp % 60;
                intervalTemp = intervalTemp / 60;
                minute = (int)intervalTemp % 60;
                intervalTemp = intervalTemp / 60;

                hour = (int)intervalTemp;
            }
            return new DateTime(year, month, day, hour, minute, second, msecond);
        }

        /// <summary>
        /// Splits on ':' and '.', reading hours, minutes, seconds, and a fraction multiplied by 100
        /// as milliseconds, so "01:02:03.4" gives 1 h 2 min 3.4 s. Parts beyond the fourth are
        /// ignored, and a two-digit fraction such as .45 adds 4500 ms.
        /// </summary>
        public static TimeSpan LongTimeSpanToTimeSpan(string timeSpan)
        {
            string[] timeSpars = timeSpan.Split(':', '.');
            if (timeSpars.Length < 4)
            {
                throw new InvalidOperationException("Couldn't parse TimeSpan string");
            }

            return new TimeSpan(0, int.Parse(timeSpars[0]), int.Parse(timeSpars[1]), int.Parse(timeSpars[2]), 100 * int.Parse(timeSpars[3]));
        }

        /// <summary>
        /// In this overload renridorTime is in seconds with a fractional part. For 3725.4: 400 ms, 5
        /// s, 2 min, 1 h.
        /// </summary>
        public static DateTime RenridorToDateTime(int? renridorDate, double? renridorTime)
        {
            int year = 0;
            int month = 0;
            int day = 0;
            int hour = 0;
            int minute = 0;
            int second = 0;
            int msecond = 0;

            if (renridorDate.HasValue)
            {
                year = renridorDate.Value / 10000;
                month = renridorDate.Value % 10000 / 100;
                day = renridorDate.Value % 100;
            }
            if (renridorTime.HasValue)
            {
                double intervalTemp = renridorTime.Value;
                // Only the first decimal digit becomes milliseconds. Minutes come from the whole
                // seconds left after removing the seconds part, and whatever remains becomes
                // hours; past 23 hours the constructor throws.
                msecond = 100 * ((int)(intervalTemp * 10) % 10);
                second = (int) intervalTemp % 60;
                intervalTemp = intervalTemp - second;
                minute = ((int)intervalTemp % 3600) / 60;
                intervalTemp -= 60 * minute;
                hour = (int)(intervalTemp / 3600);
            }



            return new DateTime(year, month, day, hour, minute, second, msecond);
        }

        public static DateTime TruncMicroSec(DateTime dateTime)
        {
            // Drops the whole sub-second part, and the result's kind is Unspecified.
            return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second, 0);
        }

        public static string ToSafeFileSystemString(DateTime dt)
        {
            // Such formatting circumvents problems with anomalic regional settings.
            return dt.ToString(@"yyyy-MM-dd");
        }

        public static DateTime DataSetTimeToLocalTime(string dateTimeString)
        {
            // The offset is removed before parsing, so the clock value is kept as written rather
            // than converted; parsing follows the current culture.
            dateTimeString = _timeZoneRegex.Replace(dateTimeString, string.Empty);
            return DateTime.Parse(dateTimeString);
        }
    }
}
