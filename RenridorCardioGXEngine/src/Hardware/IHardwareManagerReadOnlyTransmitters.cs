using System;
using Renridor.Team2.Communication.Interface;

namespace Renridor.CardioGX.Engine.Hardware
{
    /// <summary>
    /// Read only interface of a hardware manager's transmitter part
    /// </summary>
    public interface IHardwareManagerReadOnlyTransmitters
    {
        /// <summary>
        /// Occurs when transmitter online data is received.
        /// </summary>
        event EventHandler<TransmitterOnlineDataEventArgs> OnTransmitterOnlineData;

        /// <summary>
        /// Occurs when transmitter status is received.
        /// </summary>
        event EventHandler<TransmitterStatusEventArgs> OnTransmitterStatus;

        /// <summary>
        /// Gets the transmitters.
        /// </summary>
        /// <value>The transmitters.</value>
        ITransmitterReadOnlyCollection Transmitters { get; }

        /// <summary>
        /// Removes the specified transmitter.
        /// </summary>
        /// <param name="transmitter">Transmitter to remove</param>
        void TransmitterRemove(ITransmitterReadOnly transmitter);

        /// <summary>
        /// Removes the transmitter with the specified address.
        /// </summary>
        /// <param name="transmitterAddress">Transmitter address</param>
        void TransmitterRemove(ulong transmitterAddress);

        /// <summary>
        /// Removes all transmitters.
        /// </summary>
        void TransmittersRemoveAll();

        /// <summary>
        /// Starts transmitters search.
        /// </summary>
        /// <param name="intermediateResults">Intermediate results callback</param>
        /// <param name="unplug">Unplug callback</param>
        /// <param name="results">Results callback</param>
        /// <param name="activate">Activate callback</param>
        void TransmittersSearch(EventHandler<TransmittersAddressesEventArgs> intermediateResults, EventHandler<TransmitterAddressEventArgs> unplug, EventHandler<TransmittersSearchResultEventArgs> results, EventHandler<TransmitterAddressEventArgs> activate);

        /// <summary>
        /// Interrupts transmitters search.
        /// </summary>
        void TransmittersSearchInterrupt();

        /// <summary>
        /// Activates a found transmitter.
        /// </summary>
        /// <param name="address">Transmitter address</param>
        /// <returns>True if activated</returns>
        bool TransmittersSearchActivate(ulong address);

        /// <summary>
        /// Finalizes transmitters search.
        /// </summary>
        void TransmittersSearchFinalize();

        /// <summary>
        /// Requests statuses of all transmitters.
        /// </summary>
        /// <param name="callback">Callback</param>
        void TransmittersRequestStatuses(EventHandler<EventArgs> callback);
    }
}
