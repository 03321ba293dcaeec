namespace Renridor.Exercise
{
    /// <summary>
    /// Lower and upper heart-rate limit [bpm] of one sport zone.
    /// </summary>
    public class LimitHeartrate
    {
        public System.Nullable<System.Double> Low { get; set; }
        public System.Nullable<System.Double> High { get; set; }
    }
}
