using System.Collections.Generic;

namespace Renridor.Exercise
{
    /// <summary>
    /// A block of heart-rate values [bpm] recorded at one sampling rate; a value of 0 is a gap.
    /// </summary>
    public class Samples : Renridor.Interop.IUserProfile
    {
        public List<System.Double> Heartrates { get; set; }
        public System.Nullable<Renridor.Exercise.Sampling.Rate> Sampling_rate { get; set; }
    }
}
