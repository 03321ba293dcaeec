namespace Renridor.Exercise.Sampling
{
    /// <summary>
    /// Each value equals the sampling interval in seconds, so a cast gives the interval; Zero means
    /// no interval.
    /// </summary>
    public enum Rate : short
    {
        Zero = 0,
        Second = 1,
        Two_Second = 2,
        Five_Second = 5,
        Fifteen_Second = 15,
        Sixty_Second = 60
    }
}
