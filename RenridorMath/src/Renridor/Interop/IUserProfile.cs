/*
 * Internal profile pairing heart-rate values with an optional sampling rate.
 */
using System.Collections.Generic;

namespace Renridor.Interop
{
    interface IUserProfile
    {
        List<System.Double> Heartrates { get; set; }
        System.Nullable<Renridor.Exercise.Sampling.Rate> Sampling_rate { get; set; }
    }
}
