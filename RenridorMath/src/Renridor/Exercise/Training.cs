/*
 * Plain data holder for a workout: RenridorMath reads User and Samples from it and writes
 * Calories, Duration and Feedback back into the same instance.
 */
using System;
using System.Collections.Generic;

namespace Renridor.Exercise
{
    public class Training : ITraining
    {
        public System.Nullable<System.Double> Calories { get; set; }
        public System.Nullable<TimeSpan> Duration { get; set; }
        public System.Nullable<Renridor.Exercise.Feedback> Feedback { get; set; }
        public Renridor.RangeHeartrate Heartrate { get; set; }
        public List<Renridor.Exercise.LimitHeartrate> HR_limits { get; set; }
        /// <summary>
        /// Blocks may use different sampling rates; a null or non-positive rate counts as one
        /// second per value.
        /// </summary>
        public List<Renridor.Exercise.Samples> Samples { get; set; }
        public System.Nullable<DateTime> Start { get; set; }
        public Renridor.User User { get; set; }
    }
}
