namespace Renridor.CardioGX.Engine.Hardware
{
    /// <summary>
    /// Currently executing hardware activity
    /// </summary>
    public enum Activity
    {
        /// <summary>
        /// No activity
        /// </summary>
        None,
        /// <summary>
        /// Only one hardware activity runs at a time, and this value names it.
        /// </summary>
        Searching,
        Downloading
    }
}
