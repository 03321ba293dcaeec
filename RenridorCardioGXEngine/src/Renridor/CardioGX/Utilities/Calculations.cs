/*
 * Rounds times to whole seconds, rounding up only when the millisecond part exceeds 500.
 */
using System;

namespace Renridor.CardioGX.Utilities
{
	public class Calculations
	{
        public static TimeSpan RoundTimeToWholeSeconds(TimeSpan ts)
        {
            return new TimeSpan(ts.Days, ts.Hours, ts.Minutes, (ts.Milliseconds > 500) ? (ts.Seconds + 1) : (ts.Seconds));
        }

        public static DateTime RoundTimeToWholeSeconds(DateTime date, TimeSpan ts)
        {
            TimeSpan tsRounded = RoundTimeToWholeSeconds(ts);

            // The rounded span's days are dropped, and only its time of day is placed on date's
            // calendar day.
            return new DateTime(date.Year, date.Month, date.Day, tsRounded.Hours, tsRounded.Minutes, tsRounded.Seconds);
        }
    }
}
