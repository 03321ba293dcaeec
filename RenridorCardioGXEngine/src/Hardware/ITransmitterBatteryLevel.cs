namespace Renridor.CardioGX.Engine.Hardware
{
    /// <summary>
    /// Interface providing notification states for transmitter batteries
    /// </summary>
    public interface ITransmitterBatteryLevel : IBatteryLevel
    {
        /// <summary>
        /// Transmitter's friendly number
        /// </summary>
        int FriendlyName { get; }
        /// <summary>
        /// Transmitter's device address
        /// </summary>
        ulong DeviceAddress { get; }
    }
}
