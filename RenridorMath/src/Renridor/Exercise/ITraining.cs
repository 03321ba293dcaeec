/*
 * Exercise record contract in which calories, duration, feedback and start time are nullable,
 * while heart-rate range, limits, samples and user carry no nullable wrapper.
 */
using System;
using System.Collections.Generic;

namespace Renridor.Exercise
{
    public interface ITraining
    {
        System.Nullable<System.Double> Calories { get; set; }
        System.Nullable<TimeSpan> Duration { get; set; }
        System.Nullable<Renridor.Exercise.Feedback> Feedback { get; set; }
        Renridor.RangeHeartrate Heartrate { get; set; }
        List<Renridor.Exercise.LimitHeartrate> HR_limits { get; set; }
        List<Renridor.Exercise.Samples> Samples { get; set; }
        System.Nullable<DateTime> Start { get; set; }
        Renridor.User User { get; set; }
    }
}
