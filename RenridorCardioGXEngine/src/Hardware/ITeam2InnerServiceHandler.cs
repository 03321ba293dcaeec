/*
 * Declares the internal handler contract for the Team2 communication layer, with one method per
 * event raised by dongles, base stations and transmitters. Most of these methods have the (sender,
 * event args) shape, so they can be attached as event handlers. Reconnect and ConnectionsReset are
 * there for recovering the connection. IHardwareManager inherits this interface, so any hardware
 * manager must implement every one of these methods.
 */
using System;

namespace Renridor.CardioGX.Engine.Hardware
{
    internal interface ITeam2InnerServiceHandler
    {
        void Reconnect();
        void ConnectionsReset();

        /// <summary>
        /// reinitializes the dongle  address
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="AddressEventArgs"/> instance containing the event data.</param>
        void _OnDongleAddress(object sender, AddressEventArgs e);

        void _OnTransmitterConnectionClose(object sender, TransmitterAddressEventArgs e);

        void _OnTransmitterConnectionOpen(object sender, TransmitterAddressEventArgs e);

        /// <summary>
        /// The exception is wrapped in the generic EventArgs&lt;T&gt;, typed as
        /// Team2TransmitterException.
        /// </summary>
        void _OnTransmitterException(object sender, EventArgs<Team2TransmitterException> e);

        void _OnTransmitterFilePackage(object sender, TransmitterFilePackageEventArgs e);

        void _OnTransmitterFileReadingProgress(object sender, TransmitterFileReadingProgressEventArgs e);

        void _OnTransmitterFilesCount(object sender, TransmitterFilesCountEventArgs e);

        void _OnTransmitterOnlineData(object sender, TransmitterOnlineDataEventArgs e);

        void _OnTransmitterOnlineHeader(object sender, TransmitterOnlineHeaderEventArgs e);

        void _OnTransmitterResponse(object sender, TransmitterResponseEventArgs e);

        void _OnTransmitterSettings(object sender, TransmitterSettingsEventArgs e);

        void _OnTransmitterStatus(object sender, TransmitterStatusEventArgs e);

        void _OnTransmitterTeamlist(object sender, TransmitterTeamlistEventArgs e);

        void _OnBaseStationAddresses(object sender, BaseStationAddressesEventArgs e);

        void _OnBaseStationCommunicationState(object sender, CommunicationStateAddressEventArgs e);

        /// <summary>
        /// Unlike the other handlers, this one takes a single availability flag instead of sender
        /// and event args, so it does not match the EventHandler signature.
        /// </summary>
        void _OnBaseStationConnection(bool isAvailable);

        void _OnBaseStationSettings(object sender, BaseStationSettingsEventArgs e);

        void _OnBaseStationStatus(object sender, BaseStationStatusEventArgs e);

        void _OnBaseStationTeamlist(object sender, BaseStationTeamlistEventArgs e);

        /// <summary>
        /// Base stations report client start and stop, while the dongle reports server start and
        /// stop. Each of these events carries a communication state.
        /// </summary>
        void _OnBaseStationStartClient(object sender, CommunicationStateAddressSNExtEventArgs e);

        void _OnBaseStationStopClient(object sender, CommunicationStateExceptionEventArgs e);

        void _OnDongleStartServer(object sender, CommunicationStateExceptionExtAddressEventArgs e);

        void _OnDongleStopServer(object sender, CommunicationStateExceptionExtEventArgs e);

        void _OnBaseStationReset(object sender, EventArgs e);

        void _OnBaseStationResponse(object sender, BaseStationResponseEventArgs e);

        void _OnBaseStationsFinderResponse(object sender, BaseStationsFinderResponseEventArgs e);

        void _OnBaseStationsErrorResponse(object sender, BaseStationsErrorResponseEventArgs e);
    }
}
