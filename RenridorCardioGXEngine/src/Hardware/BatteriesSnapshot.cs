namespace Renridor.CardioGX.Engine.Hardware
{
    /// <summary>
    /// A point-in-time view of battery levels. Slave entries cover at most two slaves, and
    /// Transmitters lists only the transmitters that reported a level, so it can be shorter than
    /// the transmitter collection.
    /// </summary>
    public interface IBatteriesSnapshot
    {
        /// <summary>
        /// Battery level for master
        /// </summary>
        IBatteryLevel MasterBaseStation { get; }
        /// <summary>
        /// Battery level for slave 1
        /// </summary>
        IBatteryLevel SlaveBaseStation1 { get; }
        /// <summary>
        /// Battery level for slave 2
        /// </summary>
        IBatteryLevel SlaveBaseStation2 { get; }
        /// <summary>
        /// Battery levels for transmitters. Battery values 
        /// only for transmitters which provide battery level values
        /// </summary>
        ITransmitterBatteryLevel[] Transmitters { get; }
    }

    /// <summary>
    /// Interface for battery notification, which are then transformed 
    /// to ui indications.
    /// </summary>
    public interface IBatteryLevel
    {
        /// <summary>
        /// Battery level value
        /// </summary>
        int Level { get; }
        /// <summary>
        /// Battery is considered as low
        /// </summary>
        bool Low { get; }
        /// <summary>
        /// Battery is considered as critical
        /// </summary>
        bool Critical { get; }
    }
}
