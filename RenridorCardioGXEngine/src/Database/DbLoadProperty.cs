namespace Renridor.CardioGX.Engine.Database
{
    /// <summary>
    /// Enumeration for data loading properties
    /// </summary>
    public enum DbLoadProperty
    {
        /// <summary>
        /// Load all
        /// </summary>
        DbLoadAll = 0,

        /// <summary>
        /// Load only removed
        /// </summary>
        DbLoadRemoved = 1,

        /// <summary>
        /// Load only active
        /// </summary>
        DbLoadActive = 2
    }
}
