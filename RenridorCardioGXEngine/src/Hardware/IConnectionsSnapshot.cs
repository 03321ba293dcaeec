namespace Renridor.CardioGX.Engine.Hardware
{
    /// <summary>
    /// Interface of connections collection
    /// </summary>
    public interface IConnectionsSnapshot : ISynchronizable
    {
        /// <summary>
        /// Gets a value indicating whether this instance is BS team list synchronized.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is BS team list synchronized; otherwise, <c>false</c>.
        /// </value>
        bool IsBaseStationCanBeTeached { get; }
        /// <summary>
        /// Gets a value indicating whether this instance is TX team lists synchronized.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is TX team lists synchronized; otherwise, <c>false</c>.
        /// </value>
        bool IsTransmittersTeamListsSynchronized { get; }
        /// <summary>
        /// Gets the connected base station.
        /// </summary>
        /// <value>The connected base station.</value>
        IBaseStationReadOnly ConnectedBaseStation { get; }
        /// <summary>
        /// Gets the transmitters connected.
        /// </summary>
        /// <value>The transmitters connected.</value>
        ConnectionsList<ITransmitterReadOnly> TransmittersConnected { get; }
        /// <summary>
        /// Gets the transmitters in charger.
        /// </summary>
        /// <value>The transmitters in charger.</value>
        ConnectionsList<ITransmitterReadOnly> TransmittersInCharger { get; }
        /// <summary>
        /// Gets the transmitters online.
        /// </summary>
        /// <value>The transmitters online.</value>
        ConnectionsList<ITransmitterReadOnly> TransmittersOnline { get; }
        /// <summary>
        /// Gets the transmitters not registered.
        /// </summary>
        /// <value>The transmitters not registered.</value>
        ConnectionsList<ITransmitterReadOnly> TransmittersUnregistered { get; }
        /// <summary>
        /// Gets the transmitters not registered in charger.
        /// </summary>
        /// <value>The transmitters not registered in charger.</value>
        ConnectionsList<ITransmitterReadOnly> TransmittersUnregisteredInCharger { get; }
    }
}
