using System;
using System.Collections.Generic;
using Renridor.Team2.Communication.Interface;

namespace Renridor.CardioGX.Engine.Hardware
{
    /// <summary>
    /// HardwareManager
    /// </summary>
    internal interface IHardwareManager: IHardwareManagerReadOnly, IHardwareManagerTransmitters, IHardwareManagerReadOnlyTransmitters, IHardwareManagerBaseStations, IHardwareManagerReadOnlyBaseStations, IHardwareManagerConnections, IHardwareManagerReadOnlyConnections, IHardwareManagerBatteries, IHardwareManagerReadOnlyBatteries, IHardwareManagerService, IHardwareManagerReadOnlyService, ITeam2InnerServiceHandler, IDisposable
    {
        /// <summary>
        /// Gets the queue.
        /// </summary>
        /// <value>The queue.</value>
        ITaskQueue Queue { get; }

        /// <summary>
        /// Initializes the service.
        /// </summary>
        void InitializeService();


        /// <summary>
        /// Disconnects the service.
        /// </summary>
        void DisconnectService();

        /// <summary>
        /// Cleanups the hardware info factories.
        /// </summary>
        void CleanupFactories();

        /// <summary>
        /// Gets the connected device.
        /// </summary>
        /// <value>The connected device.</value>
        IDevice ConnectedDevice { get; }

        /// <summary>
        /// currently executing asynchronous function.
        /// </summary>
        /// <value>The current activity.</value>
        Activity CurrentActivity { get; set; }
    }
}
