using System;
using Renridor.Team2.Communication.Interface;

namespace Renridor.CardioGX.Engine.Hardware
{
    /// <summary>
    /// Interface for a hardware device
    /// </summary>
    public interface IDevice : ISynchronizable
    {
        /// <summary>
        /// Gets the device type.
        /// </summary>
        /// <value>The device type.</value>
        DeviceType Type { get; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>The status.</value>
        BasestationStatus Status { get; set; }
    }
}
