using System;

namespace Renridor.CardioGX.Engine.Hardware
{
    /// <summary>
    /// Device type flags
    /// </summary>
    [Flags]
    public enum DeviceType
    {
        /// <summary>
        /// No device
        /// </summary>
        None = 0x0,
        /// <summary>
        /// Base station
        /// </summary>
        BaseStation = 0x1,
        /// <summary>
        /// Dongle
        /// </summary>
        Dongle = 0x2,
        /// <summary>
        /// Base station and dongle
        /// </summary>
        Both = 0x3
    }

    /// <summary>
    /// Hardware info filter flags
    /// </summary>
    [Flags]
    public enum HardwareInfo
    {
        /// <summary>
        /// Transmitters
        /// </summary>
        Transmitters = 0x0,
        /// <summary>
        /// Dongles
        /// </summary>
        Dongles = 0x1
    }
}
