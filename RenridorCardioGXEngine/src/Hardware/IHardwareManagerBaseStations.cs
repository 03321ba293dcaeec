using Renridor.Team2.Communication.Interface;

namespace Renridor.CardioGX.Engine.Hardware
{
    /// <summary>
    /// Basestation HardwareManager part of interface
    /// </summary>
    public interface IHardwareManagerBaseStations : IHardwareManagerReadOnlyBaseStations
    {
        /// <summary>
        /// Gets the base stations.
        /// </summary>
        /// <value>The base stations.</value>
        IBaseStationCollection BaseStations { get; }

        /// <summary>
        /// Updates connected base stations properties (only if connected)
        /// </summary>
        /// <param name="isConnected">is connected</param>
        void BaseStationsUpdateConnected(bool isConnected);

        /// <summary>
        /// Updates base station addresses
        /// </summary>
        void BaseStationsUpdateAddresses(object sender, BaseStationAddressesEventArgs e);

        /// <summary>
        /// Updates device status
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event args</param>
        void DeviceUpdateStatus(object sender, DeviceStatusEventArgs e);
    }
}
