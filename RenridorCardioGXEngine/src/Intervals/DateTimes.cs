/*
 * Tests DateTime values against a window from begin to end, with limits choosing whether the
 * window's endpoints count as inside.
 */
using System;

namespace Renridor.CardioGX.Engine.Intervals
{
    internal class DateTimes
    {
        public static bool Between(DateTime begin, DateTime end, DateTime dateTime, bool limits)
        {
            if (limits)
                return ((DateTime.Compare(begin, dateTime) <= 0) && (DateTime.Compare(end, dateTime) >= 0));

            // else
            return ((DateTime.Compare(begin, dateTime) < 0) && (DateTime.Compare(end, dateTime) > 0));
        }

        /// <summary>
        /// True when intervalBegin to intervalEnd encloses the window begin to end; with limits
        /// false a shared endpoint fails, as for 10:00–11:00 against 10:00–12:00.
        /// </summary>
        public static bool Over(DateTime begin, DateTime end, DateTime intervalBegin, DateTime intervalEnd, bool limits)
        {
            if (limits)
                return ((DateTime.Compare(intervalBegin, begin) <= 0) && (DateTime.Compare(intervalEnd, end) >= 0));

            // else
            return ((DateTime.Compare(intervalBegin, begin) < 0) && (DateTime.Compare(intervalEnd, end) > 0));
        }
    }
}
