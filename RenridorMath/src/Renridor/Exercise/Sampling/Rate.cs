/*
 * Sampling rates stored as short values, each also reachable under HR_ and per-period alias names.
 */
namespace Renridor.Exercise.Sampling
{
    public enum Rate : short
    {
        Zero = 0,
        Second = 1,
        Two_Second = 2,
        Five_Second = 5,
        Fifteen_Second = 15,
        Sixty_Second = 60,

        /// <summary>
        /// Aliases share values with the base members, so they compare equal and ToString may print
        /// either name.
        /// </summary>
        HR_1 = Second,
        HR_2 = Two_Second,
        HR_5 = Five_Second,
        HR_15 = Fifteen_Second,
        HR_60 = Sixty_Second,

        One_per_second = Second,
        Two_per_second = Two_Second,
        Five_per_second = Five_Second,
        One_per_fifteen_sec = Fifteen_Second,
        One_per_minute = Sixty_Second
    }
}
