using System;
using Renridor.Team2.Communication.Interface;

namespace Renridor.CardioGX.Engine.Hardware
{
    /// <summary>
    /// Read only interface of hardware manager connection part
    /// </summary>
    public interface IHardwareManagerReadOnlyConnections
    {
        /// <summary>
        /// Gets the connections.
        /// </summary>
        /// <value>The connections.</value>
        IConnectionsSnapshot Connections { get; }

        /// <summary>
        /// Occurs when [on connections change].
        /// </summary>
        event EventHandler<EventArgs<IConnectionsSnapshot>> OnConnectionsChange;

        /// <summary>
        /// Occurs when [on base station response].
        /// </summary>
        event EventHandler<BaseStationResponseEventArgs> OnBaseStationResponse;

        /// <summary>
        /// Occurs when [on base station teamlist response is received].
        /// </summary>
        event EventHandler<BaseStationTeamlistEventArgs> OnBaseStationTeamlist;
    }
}
