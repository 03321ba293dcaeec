using Renridor.CardioGX.Engine.Database;

namespace Renridor.CardioGX.Engine.DAL
{
    /// <summary>
    /// Upper limit type enumaration
    /// </summary>
    public enum SportZoneValueType
    {
        /// <summary>
        /// Max heart rate
        /// </summary>
        MaxHR = 0,
        /// <summary>
        /// Upper threshold value
        /// </summary>
        UpperThreshold = 1,
        /// <summary>
        /// Lower threshold value
        /// </summary>
        LowerThreshold = 2,
        /// <summary>
        /// Min heart rate
        /// </summary>
        MinHR = 3,
        /// <summary>
        /// Percent
        /// </summary>
        Percent = 4,
        /// <summary>
        /// Value
        /// </summary>
        Value = 5
    }

    /// <summary>
    /// Sport zones type enumaration
    /// </summary>
    public enum SportZonesType
    {
        /// <summary>
        /// HRmax
        /// </summary>
        HRmax = 0,

        /// <summary>
        /// Anaerobic threshold
        /// </summary>
        AnaerobicThreshold = 3,

        HRMax = HRmax,
        Feeling = HRmax,
        Custom = AnaerobicThreshold
    }


    /// <summary>
    /// Interface for sport zone
    /// </summary>
    public interface ISportZone : IStoredEntity
    {
        /// <summary>
        /// Gets the session.
        /// </summary>
        /// <value>The session.</value>
        ISessionType Session { get; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        /// <value>The color.</value>
        System.Drawing.Color Color { get; set; }

        /// <summary>
        /// Gets or sets the type of the upper limit.
        /// </summary>
        /// <value>The type of the upper limit.</value>
        SportZoneValueType UpperLimitType { get; set; }

        /// <summary>
        /// Gets or sets the upper limit.
        /// </summary>
        /// <value>The upper limit.</value>
        int UpperLimit { get; set; }

        /// <summary>
        /// Gets or sets the type of the lower limit.
        /// </summary>
        /// <value>The type of the lower limit.</value>
        SportZoneValueType LowerLimitType { get; set; }

        /// <summary>
        /// Gets or sets the lower limit.
        /// </summary>
        /// <value>The lower limit.</value>
        int LowerLimit { get; set; }

        /// <summary>
        /// Gets the upper limit max
        /// </summary>
        /// <value>The upper limit max</value>
        int UpperLimitMax { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is in use.
        /// </summary>
        /// <value><c>true</c> if this instance is in use; otherwise, <c>false</c>.</value>
        bool InUse { get; set; }
    }
}
