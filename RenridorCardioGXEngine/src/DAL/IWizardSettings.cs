namespace Renridor.CardioGX.Engine.DAL
{
    /// <summary>
    /// Base station network state enumaration
    /// </summary>
    public enum BaseStationNetworkState: byte
    {
        /// <summary>
        /// Standalone
        /// </summary>
        Standalone = 0,
        /// <summary>
        /// Local area network
        /// </summary>
        LAN = 1,
        /// <summary>
        /// Base station network is not configured
        /// </summary>
        NotConfigured = 2
    }

    /// <summary>
    /// Base station connection state enumeration
    /// </summary>
    public enum BaseStationConnectionState
    {
        /// <summary>
        /// Ethernet
        /// </summary>
        Ethernet = 0,

        /// <summary>
        /// WiFi
        /// </summary>
        WiFi = 1,

        /// <summary>
        /// Not configured
        /// </summary>
        NotConfigured = 2
    }

    /// <summary>
    /// Interface for wizard settings
    /// </summary>
    public interface IWizardSettings: IStoredEntity
    {
        /// <summary>
        /// Gets or sets the base station network.
        /// </summary>
        /// <value>The base station network.</value>
        BaseStationNetworkState BaseStationNetwork { get; set; }

        /// <summary>
        /// Gets or sets the base station connection.
        /// </summary>
        /// <value>The base station connection.</value>
        BaseStationConnectionState BaseStationConnection { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [use advanced settings].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [use advanced settings]; otherwise, <c>false</c>.
        /// </value>
        bool UseAdvancedSettings { get; set; }

        /// <summary>
        /// Gets or sets the base station count.
        /// </summary>
        /// <value>The base station count.</value>
        int BaseStationCount { get; set; }

        /// <summary>
        /// Gets or sets the ess id.
        /// </summary>
        /// <value>The ess id.</value>
        string EssId { get; set; }

        /// <summary>
        /// Gets or sets the wireless network key.
        /// </summary>
        /// <value>The wireless network key.</value>
        string WirelessNetworkKey { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [settings completed].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [settings completed]; otherwise, <c>false</c>.
        /// </value>
        bool SettingsCompleted { get; set; }
    }
}
