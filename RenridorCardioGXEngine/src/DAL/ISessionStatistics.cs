using System.Drawing;

namespace Renridor.CardioGX.Engine.DAL
{
    /// <summary>
    /// Interface for session statistics
    /// </summary>
    public interface ISessionStatistics: IStoredEntity
    {
        /// <summary>
        /// Gets the session id.
        /// </summary>
        /// <value>The session id.</value>
        int? SessionId { get; }

        /// <summary>
        /// Gets or sets the type of the sport zone.
        /// </summary>
        /// <value>The type of the sport zone.</value>
        SportZonesType SportZoneType { get; set; }

        /// <summary>
        /// Gets or sets the name of the session type.
        /// </summary>
        /// <value>The name of the session type.</value>
        string SessionTypeName { get; set; }

        /// <summary>
        /// Gets or sets the names of the intensity zones.
        /// </summary>
        /// <value>The names of the intensity zones.</value>
        string[] SportZoneNames { get; set; }

        /// <summary>
        /// Gets or sets the color of the intensity zones.
        /// </summary>
        /// <value>The color of the intensity zones.</value>
        Color[] SportZoneColors { get; set; }

        /// <summary>
        /// Gets or sets the intensity zones values.
        /// </summary>
        /// <value>The intensity zones values.</value>
        int[] SportZoneValues { get; set; }

        /// <summary>
        /// Gets the number of sport zones. This function is used to reduce DataReader overload
        /// </summary>
        /// <returns>Number of sport zones</returns>
        int GetSportZonesCount(); 
    }
}
