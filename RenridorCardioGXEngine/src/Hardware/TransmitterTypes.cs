/*
 * Declares read-only and mutable contracts for transmitters and their collections, together with
 * enums for manager states, team-list entry kinds, LED and beep indications, and memory status.
 * The mutable collection adds adding, removing, friendly-name generation and building a
 * base-station team list as a jagged array of addresses.
 */
using System;
using System.Collections.Generic;
using Renridor.CardioGX.Engine.DAL;

namespace Renridor.CardioGX.Engine.Hardware
{
    public interface ITransmitterReadOnly : IStoredEntity
    {
        #region Properties

        ulong Address { get; }
        int FriendlyName { get; }
        int CircularMemory { get; }
        int SamplingRate { get; }
        bool Online { get; }
        byte[] UserId { get; }
        bool IsRegistered { get; }
        DateTime DateTime { get; }
        bool IsReset { get; }
        bool IsOnline { get; }
        bool IsInCharger { get; }
        MemoryStatus MemoryStatus { get; }
        bool IsBatteryLow { get; }
        bool IsBatteryCritical { get; }
        bool IsNoPulse { get; }
        int BatteryLeftPercent { get; }
        bool TeamListSynchronized { get; }
        Renridor.Team2.Communication.Interface.TXStatus Status { get; }

        #endregion
    }

    #region Transmitter collection

    public interface ITransmitterReadOnlyCollection : System.Collections.Generic.IEnumerable<ITransmitterReadOnly>, IEntity
    {
        ITransmitterReadOnly FindByFriendlyName(int friendlyName);

        /// <summary>
        /// There are two indexers, by int position and by ulong address. An int argument binds to
        /// the position indexer, so an address held in an int variable must be cast to ulong to
        /// reach the address lookup.
        /// </summary>
        ITransmitterReadOnly this[int index] { get; }
        ITransmitterReadOnly this[ulong address] { get; }
        
        int Count { get; }
    }

    public interface ITransmitterCollection : IEntity, 
        System.Collections.Generic.IEnumerable<ITransmitter>, ISynchronizable
    {
        ITransmitter FindByFriendlyName(int friendlyName);

        /// <summary>
        /// The same overloading rule applies as in the read-only collection: an int selects by
        /// position, and a ulong selects by address.
        /// </summary>
        ITransmitter this[int index] { get; }
        ITransmitter this[ulong address] { get; }

        List<ITransmitter> Unregistered { get; }
        int Count { get; }

        ITransmitter Add(ITransmitter transmitter);
        ITransmitter AddTransmitter(UInt64 address, int friendlyName);
        ITransmitter MakeTransmitter(UInt64 address, int friendlyName);
        bool Remove(ITransmitter transmitter);

        int GenerateFriendlyName();
        void GenerateFriendlyName(ITransmitter transmitter);

        /// <summary>
        /// Returns an array of ulong arrays, so each inner array can have its own length.
        /// </summary>
        UInt64[][] GenerateTeamlistForBaseStation();
    }

    
    #endregion

    #region Manager part

    public enum ManagerState
    { 
        Starting,
        Initialized,
        FindBaseStation,
        UpdateSettings,
        ConfiguringBaseStation,
        ConfiguredBaseStation,
        Rebooting,
        Error,
        /// <summary>
        /// Shares the value 4 with ConfiguringBaseStation, so the two states cannot be
        /// distinguished at runtime.
        /// </summary>
        ConfiguringUnusedBaseStation = ConfiguringBaseStation,
    }
    #endregion

    /// <summary>
    /// Kind of a transmitter's team-list entry written to it: after the base-station entries (0)
    /// and registered transmitters (1), an entry to drop (NotPresent) or of an unregistered one.
    /// </summary>
    public enum TransmitterKindOf
    {
        /// <summary>
        /// Neither 0 nor 1 is a named member, so default(TransmitterKindOf) prints as a bare
        /// number.
        /// </summary>
        NotPresent = 2,
        Unregistered = 3,
    }

    #region Indicator

    public enum TransmitterIndication
    {
        IndicationOff = 0,
        BlinkRedLed,
        BlinkGreenLed,
        BlinkBothLeds,
        Beep,
        /// <summary>
        /// The numbering runs from 0 for IndicationOff to 5 for Identification.
        /// </summary>
        Identification
    };
		
    #endregion
    #region Enums of memory and battery status

    /// <summary>
    /// Unknown is -1, so default(MemoryStatus) is Ok rather than Unknown. FullOrHasOldFiles equals
    /// Full, which is 2.
    /// </summary>
    public enum MemoryStatus { Unknown = -1, Ok = 0, Low, Full, FullOrHasOldFiles = Full };

    #endregion
}
