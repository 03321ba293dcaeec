using System;

namespace Renridor.CardioGX.Engine.Hardware
{
    /// <summary>
    /// Handlers for service events. Every member named _On takes the matching service event
    /// arguments, so its signature must stay in step with that event.
    /// </summary>
    internal interface ITeam2InnerServiceHandler
    {
        /// <summary>
        /// Re-establishes the service connection.
        /// </summary>
        void Reconnect();
        /// <summary>
        /// Resets the connection state kept by the manager.
        /// </summary>
        void ConnectionsReset();

        /// <summary>
        /// reinitializes the dongle  address
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Renridor.Team2.Service.AddressEventArgs"/> instance containing the event data.</param>
        void _OnDongleAddress(object sender, Renridor.Team2.Service.AddressEventArgs e);

        /// <summary>
        /// Raised when a transmitter connection closes; the transmitter is identified by its
        /// address.
        /// </summary>
        void _OnTransmitterConnectionClose(object sender, Renridor.Team2.Service.TransmitterAddressEventArgs e);

        /// <summary>
        /// Raised when a transmitter connection opens.
        /// </summary>
        void _OnTransmitterConnectionOpen(object sender, Renridor.Team2.Service.TransmitterAddressEventArgs e);

        /// <summary>
        /// Carries an exception thrown for a transmitter.
        /// </summary>
        void _OnTransmitterException(object sender, Renridor.Team2.Service.EventArgs<Renridor.Team2.Service.Team2TransmitterException> e);

        void _OnTransmitterFilePackage(object sender, Renridor.Team2.Service.TransmitterFilePackageEventArgs e);

        void _OnTransmitterFileReadingProgress(object sender, Renridor.Team2.Service.TransmitterFileReadingProgressEventArgs e);

        void _OnTransmitterFilesCount(object sender, Renridor.Team2.Service.TransmitterFilesCountEventArgs e);

        void _OnTransmitterOnlineData(object sender, Renridor.Team2.Service.TransmitterOnlineDataEventArgs e);

        void _OnTransmitterOnlineHeader(object sender, Renridor.Team2.Service.TransmitterOnlineHeaderEventArgs e);

        void _OnTransmitterResponse(object sender, Renridor.Team2.Service.TransmitterResponseEventArgs e);

        void _OnTransmitterSettings(object sender, Renridor.Team2.Service.TransmitterSettingsEventArgs e);

        void _OnTransmitterStatus(object sender, Renridor.Team2.Service.TransmitterStatusEventArgs e);

        void _OnTransmitterTeamlist(object sender, Renridor.Team2.Service.TransmitterTeamlistEventArgs e);

        void _OnBaseStationAddresses(object sender, Renridor.Team2.Service.BaseStationAddressesEventArgs e);

        void _OnBaseStationCommunicationState(object sender, Renridor.Team2.Service.CommunicationStateAddressEventArgs e);

        /// <summary>
        /// Unlike the other handlers, this takes only the availability flag, with no sender and no
        /// event arguments.
        /// </summary>
        void _OnBaseStationConnection(bool isAvailable);

        void _OnBaseStationSettings(object sender, Renridor.Team2.Service.BaseStationSettingsEventArgs e);

        void _OnBaseStationStatus(object sender, Renridor.Team2.Service.BaseStationStatusEventArgs e);

        void _OnBaseStationTeamlist(object sender, Renridor.Team2.Service.BaseStationTeamlistEventArgs e);

        void _OnBaseStationStartClient(object sender, Renridor.Team2.Service.CommunicationStateAddressSNExtEventArgs e);

        void _OnBaseStationStopClient(object sender, Renridor.Team2.Service.CommunicationStateExceptionEventArgs e);

        void _OnDongleStartServer(object sender, Renridor.Team2.Service.CommunicationStateExceptionExtAddressEventArgs e);

        void _OnDongleStopServer(object sender, Renridor.Team2.Service.CommunicationStateExceptionExtEventArgs e);

        /// <summary>
        /// Uses plain EventArgs; no reset details are passed.
        /// </summary>
        void _OnBaseStationReset(object sender, EventArgs e);

        void _OnBaseStationResponse(object sender, Renridor.Team2.Service.BaseStationResponseEventArgs e);

        void _OnBaseStationsFinderResponse(object sender, Renridor.Team2.Service.BaseStationsFinderResponseEventArgs e);

        void _OnBaseStationsErrorResponse(object sender, Renridor.Team2.Service.BaseStationsErrorResponseEventArgs e);
    }
}
