namespace Renridor.CardioGX.Engine.Hardware
{
    /// <summary>
    /// Interface of a hardware manager's service part
    /// </summary>
    public interface IHardwareManagerService : IHardwareManagerReadOnlyService
    {
        /// <summary>
        /// Sets the available.
        /// </summary>
        /// <value>The available.</value>
        new DeviceType Available { get; set; }

        /// <summary>
        /// Sets the connected.
        /// </summary>
        /// <value>The connected.</value>
        new DeviceType Connected { get; set; }

        /// <summary>
        /// Sets the address.
        /// </summary>
        /// <value>The address.</value>
        new ulong Address { get; set; }

        /// <summary>
        /// Sets the serial_number.
        /// </summary>
        /// <value>The serial_number.</value>
        new ulong Serial_number { get; set; }


    }
}
