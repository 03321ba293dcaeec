using System;
using Renridor.Team2.Communication.Interface;

namespace Renridor.CardioGX.Engine.Hardware 
{
    /// <summary>
    /// Interface for HardwareManager transmitter
    /// </summary>
    public interface IHardwareManagerTransmitters 
        : IHardwareManagerReadOnlyTransmitters
    {
        /// <summary>
        /// Gets the on transmitter online header.
        /// </summary>
        /// <value>The on transmitter online header.</value>
        event EventHandler<TransmitterOnlineHeaderEventArgs> OnlineHeaderReceived;

        /// <summary>
        /// Gets the transmitters.
        /// </summary>
        /// <value>The transmitters.</value>
        ITransmitterCollection Transmitters { get; }

        /// <summary>
        /// Requests teamlists from all TX so that the full list of TXs (incl. unregistered TXs)
        /// can be sent back to a BS
        /// </summary>
        void TransmittersRequestTeamlists();
        /// <summary>
        /// Requests the online header from the transmitter at this address; the result arrives
        /// through OnlineHeaderReceived, not as a return value.
        /// </summary>
        void TransmitterGetOnlineHeader(ulong txAddress);

        /// <summary>
        /// Deletes all activity files from a TX at given IR address
        /// </summary>
        /// <param name="txAddress">IR address of a TX</param>
        void TransmitterDoFilesDelete(UInt64 txAddress);

        /// <summary>
        /// Requests the status of a TX at given IR address
        /// </summary>
        /// <param name="txAddress">IR address of a TX</param>
        void TransmittersGetStatus(UInt64 txAddress);

    }
}
