/*
 * Filters a sequence of time intervals against a window from begin to end and returns the matches
 * in a new list, in their input order. Every filter treats the window's endpoints as inside by
 * calling DateTimes.Between and DateTimes.Over with limits true. Each one throws
 * ArgumentOutOfRangeException when begin is after end. The filters differ only in which part of an
 * interval must fall inside the window.
 */
using System;
using System.Collections.Generic;

namespace Renridor.CardioGX.Engine.Intervals
{
    public static class TimeIntervals<T>
        where T : ITimeIntervalReadOnly
    {
        #region Methods

        public static List<T> Begin(IEnumerable<T> intervals, DateTime begin, DateTime end)
        {
            if (begin > end)
                throw new ArgumentOutOfRangeException();

            List<T> result = new List<T>();
            foreach (T interval in intervals)
            {
                // Only the interval's start is tested, so an interval that starts exactly at end
                // still matches.
                if (DateTimes.Between(begin, end, interval.TimeBegin, true))
                    result.Add(interval);
            }
            return result;
        } // begin

        public static List<T> End(IEnumerable<T> intervals, DateTime begin, DateTime end)
        {
            if (begin > end)
                throw new ArgumentOutOfRangeException();

            List<T> result = new List<T>();
            foreach (T interval in intervals)
            {
                if (DateTimes.Between(begin, end, interval.TimeEnd, true))
                    result.Add(interval);
            }
            return result;
        } // End

        public static List<T> Include(IEnumerable<T> intervals, DateTime begin, DateTime end)
        {
            if (begin > end)
                throw new ArgumentOutOfRangeException();

            List<T> result = new List<T>();
            foreach (T interval in intervals)
            {
                if ((DateTimes.Between(begin, end, interval.TimeBegin, true)) &&
                    (DateTimes.Between(begin, end, interval.TimeEnd, true)))
                {
                    result.Add(interval);
                }
            }
            return result;
        } // Include

        // En el rango de tiempo o los límites de los rangos se solapan
        public static List<T> Cross(IEnumerable<T> intervals, DateTime begin, DateTime end)
        {
            if (begin > end)
                throw new ArgumentOutOfRangeException();

            List<T> result = new List<T>();
            foreach (T interval in intervals)
            {
                // An interval matches if either endpoint lies in the window or it spans the whole
                // window: against 10:00–11:00, 09:00–12:00 matches through Over, and 09:00–10:00
                // matches because touching at 10:00 counts.
                if ((DateTimes.Between(begin, end, interval.TimeBegin, true)) ||
                    (DateTimes.Between(begin, end, interval.TimeEnd, true)) ||
                    (DateTimes.Over(begin, end, interval.TimeBegin, interval.TimeEnd, true)))
                {
                    result.Add(interval);
                }
            }
            return result;
        } // Cross

        #endregion
    }
}
