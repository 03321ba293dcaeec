namespace Renridor.CardioGX.Engine.Hardware
{
    /// <summary>
    /// Read only interface for a hardware manager's service part
    /// </summary>
    public interface IHardwareManagerReadOnlyService
    {
        /// <summary>
        /// Gets the available device.
        /// </summary>
        /// <value>The available device.</value>
        DeviceType Available { get; }

        /// <summary>
        /// Gets the connected device.
        /// </summary>
        /// <value>The connected device.</value>
        DeviceType Connected { get; }

        /// <summary>
        /// Gets the address.
        /// </summary>
        /// <value>The address.</value>
        ulong Address { get; }

        /// <summary>
        /// Gets the serial_number.
        /// </summary>
        /// <value>The serial_number.</value>
        ulong Serial_number { get; }
    }
}
