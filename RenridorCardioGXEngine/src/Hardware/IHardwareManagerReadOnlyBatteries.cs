using System;
using Renridor.Team2.Communication.Interface;

namespace Renridor.CardioGX.Engine.Hardware
{
    /// <summary>
    /// Read only interface for hardware manager's battery part
    /// </summary>
    public interface IHardwareManagerReadOnlyBatteries
    {
        /// <summary>
        /// Batteries levels
        /// </summary>
        IBatteriesSnapshot Batteries { get; }

        /// <summary>
        /// Event fires when batteries level changes
        /// </summary>
        Event<EventArgs<IBatteriesSnapshot>> OnBatteriesLevelChange { get; set; }

    }
}
