/*
 * Holds a user's body data for the heart-rate calculations, which read Weight, Gender and
 * Birthdate for energy use and HR_rest, HR_max and Gender for feedback.
 */
using System;

namespace Renridor
{
    public class User : IUser
    {
        public System.Nullable<DateTime> Birthdate { get; set; }
        public System.Nullable<System.Double> Height { get; set; }
        public System.Nullable<System.Double> HR_rest { get; set; }
        public System.Nullable<System.Double> HR_max { get; set; }
        public System.Nullable<Renridor.Gender> Gender { get; set; }
        public System.Nullable<System.Double> VO2_max { get; set; }
        public System.Nullable<System.Double> Weight { get; set; }

        /// <summary>
        /// Full years from the birthdate to today; 0 when the birthdate is unknown.
        /// </summary>
        public UInt64 CalculateAge(System.Nullable<DateTime> birthdate)
        {
            // Unknown and future birthdates both give 0, so the later cast to UInt64 never sees a
            // negative age.
            if (!birthdate.HasValue || birthdate.Value.Date > DateTime.Today)
                return 0;

            DateTime today = DateTime.Today;
            int age = today.Year - birthdate.Value.Year;
            // The plain year difference is one too high while this year's birthday is still ahead,
            // so one year is taken off.
            if (birthdate.Value.Date > today.AddYears(-age))
                age--;
            return (UInt64)age;
        }
    }
}
