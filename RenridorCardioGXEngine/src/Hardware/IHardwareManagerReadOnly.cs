using System;
using Renridor.Team2.Communication.Interface;

namespace Renridor.CardioGX.Engine.Hardware
{
    /// <summary>
    /// Read only interface of HardwareManager
    /// </summary>
    public interface IHardwareManagerReadOnly : IHardwareManagerReadOnlyTransmitters,
        IHardwareManagerReadOnlyBaseStations,
        IHardwareManagerReadOnlyConnections, IHardwareManagerReadOnlyBatteries, IHardwareManagerReadOnlyService
    {
        /// <summary>
        /// Removes master and slave BSs from hardware manager and duplicates
        /// its transmitters into slaves and master.
        /// </summary>
        void RemoveMasterBaseStation();
        /// <summary>
        /// Removes slave base station.
        /// </summary>
        /// <param name="baseStation">Slave base station</param>
        void RemoveSlaveBaseStation(IBaseStation baseStation);

        /// <summary>
        /// Gets the state.
        /// </summary>
        /// <value>The state.</value>
        ManagerState State { get; }
        /// <summary>
        /// Sets the transmitter indication.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <param name="indication">The indication.</param>
        void SetTransmitterIndication(UInt64 address, TransmitterIndication indication);

        /// <summary>
        /// Attemps to download hardware manager information.
        /// </summary>
        /// <param name="callback">Callback</param>
        void CheckConnectionToBaseStation(EventHandler<EventArgs> callback);

        /// <summary>
        /// Clears the hardware info.
        /// </summary>
        /// <param name="filter">The filter.</param>
        void ClearHardwareInfo(HardwareInfo filter);
    }
}
