namespace Renridor
{
    /// <summary>
    /// Lowest and highest heart rate [bpm] of a workout.
    /// </summary>
    public class RangeHeartrate
    {
        public System.Nullable<System.Double> Low { get; set; }
        public System.Nullable<System.Double> High { get; set; }
    }
}
