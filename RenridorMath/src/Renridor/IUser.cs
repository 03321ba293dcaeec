/*
 * User profile contract with nullable body, heart-rate and fitness values, plus an age
 * calculation.
 */
using System;

namespace Renridor
{
    public interface IUser
    {
        System.Nullable<DateTime> Birthdate { get; set; }
        System.Nullable<System.Double> Height { get; set; }
        System.Nullable<System.Double> HR_rest { get; set; }
        System.Nullable<System.Double> HR_max { get; set; }
        System.Nullable<Renridor.Gender> Gender { get; set; }
        System.Nullable<System.Double> VO2_max { get; set; }
        System.Nullable<System.Double> Weight { get; set; }
        /// <summary>
        /// Age comes back unsigned, and the birthdate is an argument separate from the Birthdate
        /// property.
        /// </summary>
        UInt64 CalculateAge(System.Nullable<DateTime> birthdate);
    }
}
