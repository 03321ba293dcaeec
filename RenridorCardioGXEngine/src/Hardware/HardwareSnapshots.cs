/*
 * Holds the state of the base stations, transmitters and batteries at one moment, as values that
 * are compared by content. An equal new snapshot therefore means nothing changed. ConnectionsList
 * adds in-order, element-by-element equality to a list, and ConnectionsSnapshot.Equals relies on
 * it for each of its five transmitter lists. BatteryLevel matches only the exact same runtime
 * type, TransmitterBatteryLevel also compares name and address, and BatteriesSnapshot combines
 * these level checks with an in-order comparison of the transmitter array. Every hash code here
 * comes from a count or a level, so values that are equal always hash alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renridor.CardioGX.Engine.Hardware
{
    /// <summary>
    /// Connections part of the hardware manager.
    /// </summary>
    public interface IHardwareManagerConnections : IHardwareManagerReadOnlyConnections
    {
    }

    /// <summary>
    /// Batteries part of the hardware manager.
    /// </summary>
    public interface IHardwareManagerBatteries : IHardwareManagerReadOnlyBatteries
    {
    }

    /// <summary>
    /// A list of devices that equals another list holding the same devices in the same order.
    /// </summary>
    public class ConnectionsList<T> : List<T>
    {
        /// <summary>
        /// SequenceEqual uses each element's own Equals and cares about order, so [A, B] does not
        /// equal [B, A]. A plain List&lt;T&gt; fails the cast, so it never equals a ConnectionsList
        /// even with the same items.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as ConnectionsList<T>;
            return other != null && this.SequenceEqual(other);
        }

        /// <summary>
        /// Equal lists always have the same Count, so this hash agrees with Equals, but any two
        /// lists of the same length collide.
        /// </summary>
        public override int GetHashCode()
        {
            return Count;
        }
    }

    /// <summary>
    /// The connected base station and transmitters at one moment; equal snapshots mean no change.
    /// </summary>
    public class ConnectionsSnapshot : IConnectionsSnapshot
    {
        private readonly object _syncRoot = new object();

        /// <summary>
        /// Two snapshots built this way are equal, because both base stations are null, which
        /// ReferenceEquals treats as the same, and all the empty lists compare equal.
        /// </summary>
        public ConnectionsSnapshot()
            : this(true, false, null, new ConnectionsList<ITransmitterReadOnly>(), new ConnectionsList<ITransmitterReadOnly>(),
                new ConnectionsList<ITransmitterReadOnly>(), new ConnectionsList<ITransmitterReadOnly>(), new ConnectionsList<ITransmitterReadOnly>())
        {
        }

        /// <summary>
        /// The lists are stored by reference as passed, so a later change to a caller's list also
        /// changes this snapshot and its equality. Equals calls methods on every list, so none may
        /// be null.
        /// </summary>
        public ConnectionsSnapshot(bool teamListsSynchronized, bool baseStationCanBeTeached, IBaseStationReadOnly connectedBaseStation,
            ConnectionsList<ITransmitterReadOnly> connected, ConnectionsList<ITransmitterReadOnly> inCharger, ConnectionsList<ITransmitterReadOnly> online,
            ConnectionsList<ITransmitterReadOnly> unregistered, ConnectionsList<ITransmitterReadOnly> unregisteredInCharger)
        {
            IsTransmittersTeamListsSynchronized = teamListsSynchronized;
            IsBaseStationCanBeTeached = baseStationCanBeTeached;
            ConnectedBaseStation = connectedBaseStation;
            TransmittersConnected = connected;
            TransmittersInCharger = inCharger;
            TransmittersOnline = online;
            TransmittersUnregistered = unregistered;
            TransmittersUnregisteredInCharger = unregisteredInCharger;
        }

        public object SyncRoot { get { return _syncRoot; } }
        public bool IsBaseStationCanBeTeached { get; private set; }
        public bool IsTransmittersTeamListsSynchronized { get; private set; }
        public IBaseStationReadOnly ConnectedBaseStation { get; private set; }
        public ConnectionsList<ITransmitterReadOnly> TransmittersConnected { get; private set; }
        public ConnectionsList<ITransmitterReadOnly> TransmittersInCharger { get; private set; }
        public ConnectionsList<ITransmitterReadOnly> TransmittersOnline { get; private set; }
        public ConnectionsList<ITransmitterReadOnly> TransmittersUnregistered { get; private set; }
        public ConnectionsList<ITransmitterReadOnly> TransmittersUnregisteredInCharger { get; private set; }

        /// <summary>
        /// The base station must be the same object, not just an equal one. The five lists are
        /// compared in order through ConnectionsList.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as ConnectionsSnapshot;
            return other != null
                && IsBaseStationCanBeTeached == other.IsBaseStationCanBeTeached
                && IsTransmittersTeamListsSynchronized == other.IsTransmittersTeamListsSynchronized
                && ReferenceEquals(ConnectedBaseStation, other.ConnectedBaseStation)
                && TransmittersConnected.Equals(other.TransmittersConnected)
                && TransmittersInCharger.Equals(other.TransmittersInCharger)
                && TransmittersOnline.Equals(other.TransmittersOnline)
                && TransmittersUnregistered.Equals(other.TransmittersUnregistered)
                && TransmittersUnregisteredInCharger.Equals(other.TransmittersUnregisteredInCharger);
        }

        /// <summary>
        /// Only the connected count feeds the hash; it is enough because equal snapshots have equal
        /// connected lists.
        /// </summary>
        public override int GetHashCode()
        {
            return TransmittersConnected.Count;
        }
    }

    public class BatteryLevel : IBatteryLevel
    {
        /// <summary>
        /// Gives level 0 with both flags false, and it is the value BatteriesSnapshot uses for each
        /// base station by default.
        /// </summary>
        public BatteryLevel()
        {
        }

        public BatteryLevel(int level, bool low, bool critical)
        {
            Level = level;
            Low = low;
            Critical = critical;
        }

        public int Level { get; private set; }
        public bool Low { get; private set; }
        public bool Critical { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as IBatteryLevel;
            // The exact-type test keeps the comparison symmetric: a BatteryLevel and a
            // TransmitterBatteryLevel with the same values are unequal in both directions.
            return other != null && other.GetType() == GetType() && Level == other.Level && Low == other.Low && Critical == other.Critical;
        }

        public override int GetHashCode()
        {
            return Level;
        }
    }

    public class TransmitterBatteryLevel : BatteryLevel, ITransmitterBatteryLevel
    {
        public TransmitterBatteryLevel(int friendlyName, ulong deviceAddress, int level, bool low, bool critical)
            : base(level, low, critical)
        {
            FriendlyName = friendlyName;
            DeviceAddress = deviceAddress;
        }

        public int FriendlyName { get; private set; }
        public ulong DeviceAddress { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as TransmitterBatteryLevel;
            // base.Equals has already required the same runtime type, so whenever it returns true
            // the cast has worked and other is not null.
            return base.Equals(obj) && FriendlyName == other.FriendlyName && DeviceAddress == other.DeviceAddress;
        }

        public override int GetHashCode()
        {
            // For example, level 80 and name 3 give 80 ^ 3 = 83. The address is left out, which
            // still agrees with Equals.
            return base.GetHashCode() ^ FriendlyName;
        }
    }

    /// <summary>
    /// The batteries of the base stations and transmitters at one moment; equal snapshots mean no
    /// change.
    /// </summary>
    public class BatteriesSnapshot : IBatteriesSnapshot
    {
        /// <summary>
        /// Default snapshots hold three zero levels and no transmitters, so any two of them compare
        /// equal.
        /// </summary>
        public BatteriesSnapshot()
            : this(new BatteryLevel(), new BatteryLevel(), new BatteryLevel(), new ITransmitterBatteryLevel[0])
        {
        }

        public BatteriesSnapshot(BatteryLevel masterBaseStation, BatteryLevel slaveBaseStation1, BatteryLevel slaveBaseStation2, ITransmitterBatteryLevel[] transmitters)
        {
            MasterBaseStation = masterBaseStation;
            SlaveBaseStation1 = slaveBaseStation1;
            SlaveBaseStation2 = slaveBaseStation2;
            Transmitters = transmitters;
        }

        public IBatteryLevel MasterBaseStation { get; private set; }
        public IBatteryLevel SlaveBaseStation1 { get; private set; }
        public IBatteryLevel SlaveBaseStation2 { get; private set; }
        public ITransmitterBatteryLevel[] Transmitters { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as BatteriesSnapshot;
            // The transmitters are compared in order, so the same levels listed in a different
            // order count as a change.
            return other != null && MasterBaseStation.Equals(other.MasterBaseStation) && SlaveBaseStation1.Equals(other.SlaveBaseStation1)
                && SlaveBaseStation2.Equals(other.SlaveBaseStation2) && Transmitters.SequenceEqual(other.Transmitters);
        }

        public override int GetHashCode()
        {
            // Equal snapshots have equal-length transmitter arrays, so using the length as the
            // hash stays consistent with Equals.
            return Transmitters.Length;
        }
    }
}
