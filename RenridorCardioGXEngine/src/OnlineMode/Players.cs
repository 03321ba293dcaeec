/*
 * Declares the player contract for online mode, covering profile and heart-rate values, an
 * optional transmitter link and a lock object. It also declares an indexed list of players
 * searchable by transmitter address, id or membership.
 */
using System;
using System.Collections.Generic;

using Renridor.CardioGX.Engine.DAL;

namespace Renridor.CardioGX.Engine.OnlineMode
{
    public interface IPlayer
    {
        /// <summary>
        /// Shared lock target that callers can use to synchronize reads and writes of a player's
        /// settable properties.
        /// </summary>
        object SyncRoot { get; }

        /// <summary>
        /// Nullable, so a player may have no id yet, while FindById accepts only a concrete int.
        /// </summary>
        int? Id { get; }

        string PlayerName { get; set; }
        int Age { get; set; }
        PlayerSex Sex { get; set; }
        double Weight { get; set; }
        double Height { get; set; }
        bool IsInstructor { get; set; }

        int? TransmitterNumber { get; set; }
        int MaxHR { get; set; }
        int MinHR { get; set; }
        int AnaerobicThreshold { get; set; }
        int? VO2Max { get; set; }
        bool EnergyCalcSupported { get; }
        UInt64? TransmitterAddress { get; }

        SportZoneSnapCollection PlayerSportZoneSet(SportZoneSnapCollection sessionSportZones);
    }

    /// <summary>
    /// Declares no members of its own. Being internal, it can be referenced only inside this
    /// assembly.
    /// </summary>
    internal interface IPlayerCore : IPlayer
    {
    }

    public interface IPlayerCollection : System.Collections.Generic.IList<IPlayer>
    {
        IPlayer FindByTXAddress(UInt64 txAddress);
        IPlayer FindById(int playerId);
        bool Exists(IPlayer player);
    }
}
