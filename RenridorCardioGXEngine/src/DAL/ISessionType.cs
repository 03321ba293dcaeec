namespace Renridor.CardioGX.Engine.DAL
{
    /// <summary>
    /// Interface for session type
    /// </summary>
    public interface ISessionType : IStoredEntity
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [motivation kCal enabled].
        /// </summary>
        /// <value><c>true</c> if [motivation kCal enabled]; otherwise, <c>false</c>.</value>
        bool MotivationKCalEnabled { get; set; }

        /// <summary>
        /// Gets or sets the motivation kCal value.
        /// </summary>
        /// <value>The motivation kCal value.</value>
        int MotivationKCalValue { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [motivation same zone enabled].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [motivation same zone enabled]; otherwise, <c>false</c>.
        /// </value>
        bool MotivationSameZoneEnabled { get; set; }


        /// <summary>
        /// Gets or sets the motivation same zone value.
        /// </summary>
        /// <value>The motivation same zone value.</value>
        int MotivationSameZoneValue { get; set; }

        /// <summary>
        /// Gets the intensity zones.
        /// </summary>
        /// <value>The intensity zones.</value>
        ISportZoneCollection IntensityZones { get; }

        /// <summary>
        /// Gets or sets the type of the intensity zones.
        /// </summary>
        /// <value>The type of the intensity zones.</value>
        SportZonesType IntensityZonesType { get; set; }

        /// <summary>
        /// Gets the advertisement images.
        /// </summary>
        /// <value>The advertisement images.</value>
        IAdvertisementCollection Advertisements { get; }
    }
}
