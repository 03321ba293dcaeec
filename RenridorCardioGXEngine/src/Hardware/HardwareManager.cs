/*
 * Keeps the live model of the attached radio hardware, the base stations and transmitters loaded
 * from the datastore, and keeps it in step with a duplex WCF inner service run by the nested
 * Service class. Requests go out as tasks on the service's queue, and responses arrive in the
 * public _On... handler methods, which update device records, save changes in datastore sessions
 * and rebuild the connections and batteries snapshots; the change events for those snapshots run
 * on the thread pool. A 30-second timer drives discovery, connection, status polling and loss
 * detection. Search, activation and team-list methods run multi-step exchanges that continue in
 * later callbacks. A lazily created singleton holds it all, and each snapshot update takes its own
 * lock first, then the base-station lock, then the transmitter lock.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.IO;
using Renridor.CardioGX.Engine.Database;
using Renridor.CardioGX.Engine.DAL;
using Renridor.CardioGX.Engine.Diagnostics;
using Renridor.CardioGX.Settings;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Renridor.CardioGX.Engine.Hardware
{
    /// <summary>
    /// Provides methods to monitor various conditions of the hardware.
    /// </summary>
    internal class HardwareManager :
        IHardwareManager,
        IHardwareManagerReadOnly,
        IHardwareManagerBaseStations,
        IHardwareManagerReadOnlyBaseStations,
        IHardwareManagerConnections,
        IHardwareManagerReadOnlyConnections,
        IHardwareManagerBatteries,
        IHardwareManagerReadOnlyBatteries,
        IHardwareManagerService,
        IHardwareManagerReadOnlyService,
        ITeam2InnerServiceHandler,
        IDisposable,
        IHardwareManagerTransmitters,
        IHardwareManagerReadOnlyTransmitters
    {
        #region Varibles

        #region Batteries

        /// <summary>
        /// Guards the _batteries reference. The Batteries getter reads it and BatteriesUpdate
        /// replaces it while holding this lock, so readers get either the old snapshot or the new
        /// one, never one that is half built.
        /// </summary>
        private object _batteriesSyncRoot = new object();
        /// <summary>
        /// Starts as an empty snapshot so Batteries returns a non-null value before the first
        /// update. After that, BatteriesUpdate swaps in a newly built object each time rather than
        /// changing this one.
        /// </summary>
        private IBatteriesSnapshot _batteries = new BatteriesSnapshot();

        #region Event OnBatteriesLevelChange

        /// <summary>
        /// Raised by BatteriesUpdate through InvokeAsync after the batteries lock is released. It
        /// fires only when the rebuilt snapshot differs from the previous one or when an update is
        /// forced.
        /// </summary>
        private Event<EventArgs<IBatteriesSnapshot>> _onBatteriesLevelChange = new Event<EventArgs<IBatteriesSnapshot>>();

        #endregion //Event OnBatteriesLevelChange

        #endregion //Batteries

        #region Connections

        /// <summary>
        /// Guards the _connections reference in the same way _batteriesSyncRoot guards _batteries:
        /// Connections reads it and ConnectionsUpdate replaces it under this lock.
        /// </summary>
        private object _connectionsSyncRoot = new object();
        /// <summary>
        /// Starts as an empty snapshot and is replaced whole by ConnectionsUpdate. Consumers such
        /// as BaseStationUpdateSettings read its lists through the Connections getter.
        /// </summary>
        private IConnectionsSnapshot _connections = new ConnectionsSnapshot();

        #region Event OnConnectionsChange
        /// <summary>
        /// Backing delegate for OnConnectionsChange. The accessors below write it with
        /// CompareExchange, and OnConnectionsChangeEvent copies it into a local before use, so a
        /// handler added or removed during a raise does not affect that raise.
        /// </summary>
        private event EventHandler<EventArgs<IConnectionsSnapshot>> _OnConnectionsChange;
        public event EventHandler<EventArgs<IConnectionsSnapshot>> OnConnectionsChange
        {
            // Lock-free subscription: retries the combine until no concurrent add or remove has
            // replaced the delegate in between.
            add
            {
                // Each pass takes the delegate last seen, combines the new handler into it, and
                // stores the result only if the field still holds that same delegate.
                // CompareExchange returns what it found, so a mismatch hands the loop the newer
                // value to retry with.
                EventHandler<EventArgs<IConnectionsSnapshot>> o = _OnConnectionsChange;
                EventHandler<EventArgs<IConnectionsSnapshot>> n;
                do
                {
                    n = o;
                    EventHandler<EventArgs<IConnectionsSnapshot>> n2 = (EventHandler<EventArgs<IConnectionsSnapshot>>)Delegate.Combine(n, value);
                    o = System.Threading.Interlocked.CompareExchange<EventHandler<EventArgs<IConnectionsSnapshot>>>(ref _OnConnectionsChange, n2, n);
                }
                while (o != n);
            }
            remove
            {
                // Uses the same retry loop as add. Delegate.Remove returns the list unchanged when
                // the handler is not in it, and returns null once the last handler is gone; the
                // raise method treats null as no subscribers.
                EventHandler<EventArgs<IConnectionsSnapshot>> o = _OnConnectionsChange;
                EventHandler<EventArgs<IConnectionsSnapshot>> n;
                do
                {
                    n = o;
                    EventHandler<EventArgs<IConnectionsSnapshot>> n2 = (EventHandler<EventArgs<IConnectionsSnapshot>>)Delegate.Remove(n, value);
                    o = System.Threading.Interlocked.CompareExchange<EventHandler<EventArgs<IConnectionsSnapshot>>>(ref _OnConnectionsChange, n2, n);
                }
                while (o != n);
            }
        }
        #endregion //Event OnConnectionsChange

        #endregion //Connections

        #region BaseStations

        /// <summary>
        /// Set true by BaseStationsUpdateAddresses when it adopts another station as a slave, and
        /// cleared by TeachBaseStation. Every connections snapshot built in between copies it.
        /// </summary>
        private bool _isBaseStationCanBeTeached = false;

        #region Event OnBaseStationStatusDuplicates
        private event EventHandler<EventArgs> _OnBaseStationStatusDuplicates;
        /// <summary>
        /// Raised from DeviceUpdateStatus when a base-station status lists the same transmitter
        /// address more than once. Handlers receive EventArgs.Empty on a pool thread.
        /// </summary>
        public event EventHandler<EventArgs> OnBaseStationStatusDuplicates
        {
            add
            {
                EventHandler<EventArgs> o = _OnBaseStationStatusDuplicates;
                EventHandler<EventArgs> n;
                do
                {
                    n = o;
                    EventHandler<EventArgs> n2 = (EventHandler<EventArgs>)Delegate.Combine(n, value);
                    o = System.Threading.Interlocked.CompareExchange<EventHandler<EventArgs>>(ref _OnBaseStationStatusDuplicates, n2, n);
                }
                while (o != n);
            }
            remove
            {
                EventHandler<EventArgs> o = _OnBaseStationStatusDuplicates;
                EventHandler<EventArgs> n;
                do
                {
                    n = o;
                    EventHandler<EventArgs> n2 = (EventHandler<EventArgs>)Delegate.Remove(n, value);
                    o = System.Threading.Interlocked.CompareExchange<EventHandler<EventArgs>>(ref _OnBaseStationStatusDuplicates, n2, n);
                }
                while (o != n);
            }
        }
        #endregion //Event OnBaseStationStatusDuplicates

        #region Event OnBaseStationStatusChanged
        /// <summary>
        /// Backing delegate for OnBaseStationStatusChanged. The compare-and-swap accessors write
        /// it, and OnBaseStationStatusChangedEvent reads it once per raise.
        /// </summary>
        private event EventHandler<DeviceStatusEventArgs> _OnBaseStationStatusChanged;
        /// <summary>
        /// Raised from DeviceUpdateStatus only when the reported status differs from the one stored
        /// on the device, so repeated identical statuses during a search do not raise it.
        /// </summary>
        public event EventHandler<DeviceStatusEventArgs> OnBaseStationStatusChanged
        {
            add
            {
                EventHandler<DeviceStatusEventArgs> o = _OnBaseStationStatusChanged;
                EventHandler<DeviceStatusEventArgs> n;
                do
                {
                    n = o;
                    EventHandler<DeviceStatusEventArgs> n2 = (EventHandler<DeviceStatusEventArgs>)Delegate.Combine(n, value);
                    o = System.Threading.Interlocked.CompareExchange<EventHandler<DeviceStatusEventArgs>>(ref _OnBaseStationStatusChanged, n2, n);
                }
                while (o != n);
            }
            remove
            {
                EventHandler<DeviceStatusEventArgs> o = _OnBaseStationStatusChanged;
                EventHandler<DeviceStatusEventArgs> n;
                do
                {
                    n = o;
                    EventHandler<DeviceStatusEventArgs> n2 = (EventHandler<DeviceStatusEventArgs>)Delegate.Remove(n, value);
                    o = System.Threading.Interlocked.CompareExchange<EventHandler<DeviceStatusEventArgs>>(ref _OnBaseStationStatusChanged, n2, n);
                }
                while (o != n);
            }
        }
        #endregion //Event OnBaseStationStatusChanged

        /// <summary>
        /// Created and loaded from the datastore in the constructor, and loaded again in
        /// InitializeService. Its SyncRoot guards Connected and the station list, and most
        /// base-station methods below take it before touching either.
        /// </summary>
        private IBaseStationCollection _baseStations;
        /// <summary>
        /// When false, BaseStationsUpdateAddresses neither adopts a new slave nor promotes the
        /// connected station to master; it turns queue filtering on instead.
        /// </summary>
        private bool _enableBaseStationUpdates = true;

        #endregion //BaseStations

        #region Engine

        /// <summary>
        /// Singleton reference. Instance creates it lazily, and both DisposeInstance and Dispose
        /// clear it. It is volatile so the unlocked first check of the double-checked pattern sees
        /// a fully published object.
        /// </summary>
        private static volatile IHardwareManager _instance;
        /// <summary>
        /// Created once in the constructor and kept for the manager's whole life. It owns the
        /// channels and the task queue, and it can be stopped and started many times.
        /// </summary>
        private HardwareManager.Service _service;
        /// <summary>
        /// Read and written under SyncRoot through CurrentActivity. DeviceUpdateStatus reads the
        /// field directly to decide whether search-time status handling applies.
        /// </summary>
        private Activity _activity;
        /// <summary>
        /// Flag polled by the connection-check thread that CheckConnectionToBaseStation(callback)
        /// starts. The queued task's callback clears it, and Dispose also clears it so that
        /// thread's wait loop can end.
        /// </summary>
        private bool _waitingForCallback;
        /// <summary>
        /// Created disarmed in the constructor. InitializeService arms it with due time 0, setting
        /// CurrentActivity re-arms it with a full period, and DisconnectService disarms it again.
        /// </summary>
        private System.Threading.Timer _hardwareBackgroundRequestingTimer;
        /// <summary>
        /// Period in milliseconds. Every activity value handled in CurrentActivity sets it to
        /// 30000, so ticks come every 30 s.
        /// </summary>
        private int _hardwareBackgroundRequestingPeriod;
        /// <summary>
        /// Exposed as SyncRoot. It serializes activity changes, service initialization and
        /// shutdown, and base-station removal, so none of these interleave with each other.
        /// </summary>
        private volatile object _syncRoot = new object();

        #endregion //Engine

        #region Search

        /// <summary>
        /// Reset to null when a search starts. The settings handler calls Continue on it when a new
        /// transmitter is found, and interrupt and finalize dispose it if it exists.
        /// </summary>
        private Timeout _transmittersSearchTimeout;
        /// <summary>
        /// Armed for 90000 ms by TransmittersSearchActivate. It is disposed by whichever of
        /// TransmitterActivationFinished or TransmitterActivationInterrupt runs first.
        /// </summary>
        private Timeout _transmittersActivationTimeout;
        /// <summary>
        /// Armed for 60000 ms when a settings write is queued. It is disposed when the write is
        /// seen to finish, or by its own interrupt callback.
        /// </summary>
        private Timeout _transmittersApplyingTxSettingsTimeout;
        /// <summary>
        /// Flags chosen for the current search. Several handlers test AutoActivation and
        /// OnlyPackageTransmitters on it, so it must be set before Activity.Searching takes effect,
        /// which is the order TransmittersSearch uses.
        /// </summary>
        private SearchParameters _transmittersSearchParameters;
        /// <summary>
        /// Search callbacks supplied by the caller. They are kept only for the duration of a
        /// search, and TransmittersSearchFinalize sets them all back to null.
        /// </summary>
        private EventHandler<TransmitterAddressEventArgs> _transmittersSearchActivated;
        private EventHandler<TransmitterAddressEventArgs> _transmittersSearchUnplug;
        private EventHandler<TransmittersAddressesEventArgs> _transmittersSearchIntermediateResults;
        private EventHandler<TransmittersSearchResultEventArgs> _transmittersSearchResults;
        private bool _transmittersSearchIsDongleAuthenticationStarted;
        /// <summary>
        /// Addresses placed ahead of the other candidates in the result of
        /// TransmittersSearchInterrupt. The list is emptied when the search is finalized.
        /// </summary>
        private List<ulong> _transmittersSearchAutoActivated = new List<ulong>();
        private Event<TransmitterEventArgs> _onTransmitterStateIsOnline = new Event<TransmitterEventArgs>();

        #endregion //Search

        #endregion //Varibles

        #region Atributes

        #region Batteries

        #region OnBatteriesLevelChange
        /// <summary>
        /// Added to support snapshots
        /// </summary>
        public Event<EventArgs<IBatteriesSnapshot>> OnBatteriesLevelChange
        {
            get { return _onBatteriesLevelChange; }
            set { _onBatteriesLevelChange = value; }
        }
        #endregion OnBatteriesLevelChange

        #region Batteries
        /// <summary>
        /// Returns the current snapshot reference under the batteries lock. The caller then reads
        /// that snapshot without any lock, since BatteriesUpdate publishes a new object instead of
        /// changing a published one.
        /// </summary>
        public IBatteriesSnapshot Batteries
        {
            get
            {
                IBatteriesSnapshot Result = null;
                Monitor.Enter(_batteriesSyncRoot);
                try
                {
                    Result = _batteries;
                }
                finally
                {
                    Monitor.Exit(_batteriesSyncRoot);
                }
                return Result;
            }
        }
        #endregion Batteries

        private void BatteriesUpdate()
        {
            BatteriesUpdate(false);
        }

        /// <summary>
        /// Rebuilds the battery snapshot from scratch: three base-station levels from the connected
        /// station's status, plus one entry per transmitter that currently has a status. The whole
        /// rebuild runs under the batteries lock, with the base-station and transmitter locks
        /// nested inside it.
        /// </summary>
        private void BatteriesUpdate(bool forceUpdate)
        {
            IBatteriesSnapshot old;
            BatteryLevel master;
            BatteryLevel slave1;
            BatteryLevel slave2;
            List<ITransmitterBatteryLevel> transmitters;
            Monitor.Enter(_batteriesSyncRoot);
            try
            {
                old = _batteries;
                transmitters = new List<ITransmitterBatteryLevel>();

                // Lock order here is batteries, then base stations, then the connected station,
                // then transmitters. Other paths that take these locks must keep the same order to
                // avoid deadlock.
                lock (BaseStations.SyncRoot)
                {
                    // Both Connected and its Status must be present. A station that is connected
                    // but has not yet sent a status yields default levels, the same as having no
                    // station at all.
                    if ((BaseStations.Connected != null) && (BaseStations.Connected.Status != null))
                        lock (BaseStations.Connected.SyncRoot)
                        {
                            // All three levels are read under the connected station's lock, so
                            // they come from one status object and never mix two status updates.
                            master = new BatteryLevel(BaseStations.Connected.Status.masterBatteryLeftPercent, BaseStations.Connected.Status.masterLowBattery, false);
                            slave1 = new BatteryLevel(BaseStations.Connected.Status.slave1BatteryLeftPercent, BaseStations.Connected.Status.slave1LowBattery, false);
                            slave2 = new BatteryLevel(BaseStations.Connected.Status.slave2BatteryLeftPercent, BaseStations.Connected.Status.slave2LowBattery, false);
                        }
                    else
                    {
                        master = new BatteryLevel();
                        slave1 = new BatteryLevel();
                        slave2 = new BatteryLevel();
                    }
                }

                // Transmitters without a status are skipped, so the array can be shorter than the
                // collection. For example, five transmitters of which two are offline give three
                // entries.
                lock (Transmitters.SyncRoot)
                    foreach (ITransmitterReadOnly transmitter in Transmitters as ITransmitterReadOnlyCollection)
                    {
                        if (transmitter.Status != null)
                            transmitters.Add(new TransmitterBatteryLevel(transmitter.FriendlyName, transmitter.Address, transmitter.Status.batteryLeftPercent,
                                transmitter.Status.lowBattery, transmitter.Status.criticalBattery));
                    }

                // Published while the lock is still held, so a concurrent Batteries call sees
                // either the complete old snapshot or the complete new one.
                _batteries = new BatteriesSnapshot(master, slave1, slave2, transmitters.ToArray());
            }
            finally
            {
                Monitor.Exit(_batteriesSyncRoot);
            }

            // The event fires only when the new snapshot differs from the previous one, unless
            // forceUpdate is set. This relies on BatteriesSnapshot value equality.
            if (forceUpdate || (!_batteries.Equals(old)))
                OnBatteriesLevelChange.InvokeAsync(this, new EventArgs<IBatteriesSnapshot>(_batteries));
        }

        #endregion //Batteries

        #region Connections

        #region OnBaseStationStatusDuplicates

        /// <summary>
        /// Called from DeviceUpdateStatus when a base-station status repeats a transmitter address.
        /// It returns as soon as the work item is queued, so DeviceUpdateStatus never waits on
        /// handlers.
        /// </summary>
        protected virtual void OnBaseStationStatusDuplicatesEvent()
        {
            EventHandler<EventArgs> e = null;
            // Handlers are snapshotted under lock and each is invoked on the thread pool
            // separately, so one throwing handler is logged and does not stop the others.
            lock (this)
                e = this._OnBaseStationStatusDuplicates;
            if (e != null)
            {
                // One pool work item walks the whole invocation list, so the handlers run one
                // after another on that single thread, in subscription order.
                ThreadPool.QueueUserWorkItem(delegate(object state)
                {
                    foreach (EventHandler<EventArgs> d in e.GetInvocationList())
                    {
                        try
                        {
                            d(this, EventArgs.Empty);
                        }
                        catch (Exception exception)
                        {
                            Logger.HandleException(exception);
                        }
                    }
                }
                );
            }

        }

        #endregion //OnBaseStationStatusDuplicates

        #region OnBaseStationStatusChanged
        /// <summary>
        /// Raises OnBaseStationStatusChanged with the same args object that DeviceUpdateStatus
        /// received. The closure keeps a reference to that object rather than a copy, so handlers
        /// see it as it is when they run.
        /// </summary>
        protected virtual void OnBaseStationStatusChangedEvent(DeviceStatusEventArgs e)
        {
            EventHandler<DeviceStatusEventArgs> handlers = null;
            lock (this)
                handlers = this._OnBaseStationStatusChanged;
            if (handlers != null)
            {
                ThreadPool.QueueUserWorkItem(delegate(object state)
                {
                    foreach (EventHandler<DeviceStatusEventArgs> h in handlers.GetInvocationList())
                    {
                        try
                        {
                            h(this, e);
                        }
                        catch (Exception exception)
                        {
                            Logger.HandleException(exception);
                        }
                    }
                }
                );
            }
        }
        #endregion //OnBaseStationStatusChanged

        #region Connections
        /// <summary>
        /// Returns the current snapshot reference under the connections lock. As with Batteries,
        /// this class does not change the returned object afterwards.
        /// </summary>
        public IConnectionsSnapshot Connections
        {
            get
            {
                IConnectionsSnapshot Result = null;
                Monitor.Enter(_connectionsSyncRoot);
                try
                {
                    Result = _connections;
                }
                finally { Monitor.Exit(_connectionsSyncRoot); }
                return Result;
            }
        }
        #region ConnectionsUpdate
        private void ConnectionsUpdate()
        {
            ConnectionsUpdate(false);
        }

        /// <summary>
        /// Sorts every live transmitter into the snapshot's lists and records whether all of them
        /// have synchronized team lists. Example: a transmitter with an Id, friendly name 7 and a
        /// status whose inCharger is false goes into the all-transmitters list and the
        /// connected-online list only. The same transmitter with inCharger true goes into the
        /// in-charger list instead.
        /// </summary>
        private void ConnectionsUpdate(bool forceUpdate)
        {
            IConnectionsSnapshot old;
            ConnectionsList<ITransmitterReadOnly> transmitters;
            ConnectionsList<ITransmitterReadOnly> transmittersInCharger;
            ConnectionsList<ITransmitterReadOnly> transmitterConnectedIsOnline;
            ConnectionsList<ITransmitterReadOnly> transmitterUnregistered;
            ConnectionsList<ITransmitterReadOnly> transmitterUnregisteredInCharger;
            IBaseStationReadOnly baseStationConnected;
            bool teamlistOrTeamlistsSynchronized;
            Monitor.Enter(_connectionsSyncRoot);
            try
            {
                old = _connections;
                transmitters = new ConnectionsList<ITransmitterReadOnly>();
                transmittersInCharger = new ConnectionsList<ITransmitterReadOnly>();
                transmitterConnectedIsOnline = new ConnectionsList<ITransmitterReadOnly>();
                transmitterUnregistered = new ConnectionsList<ITransmitterReadOnly>();
                transmitterUnregisteredInCharger = new ConnectionsList<ITransmitterReadOnly>();

                // Only the Connected reference is taken under the base-station lock. That lock is
                // released before the transmitter lock is taken, so the two are not held together
                // here.
                lock (BaseStations.SyncRoot)
                {
                    baseStationConnected = BaseStations.Connected as IBaseStationReadOnly;
                }

                // Starts true and becomes false on the first transmitter that is not synchronized,
                // so an empty collection reports true.
                teamlistOrTeamlistsSynchronized = true;
                lock (Transmitters.SyncRoot)
                {
                    // Every element is cast to Transmitter below, so the collection must hold only
                    // that concrete type. Any other implementation throws InvalidCastException,
                    // and _connections keeps its previous snapshot.
                    foreach (ITransmitterReadOnly transmitter in Transmitters as ITransmitterReadOnlyCollection)
                    {
                        if (!transmitter.TeamListSynchronized)
                            teamlistOrTeamlistsSynchronized = false;

                        transmitters.Add(transmitter);

                        bool IsInActivationProcess = false;

                        // Friendly name -1 or a missing Id marks a transmitter that is not fully
                        // registered. Such a transmitter goes to the unregistered lists and never
                        // to the registered in-charger or online lists.
                        if (((Transmitter)transmitter).Id == null || ((Transmitter)transmitter).FriendlyName == -1)
                            IsInActivationProcess = true;

                        if (IsInActivationProcess)
                            transmitterUnregistered.Add(transmitter);

                        if ((((Transmitter)transmitter).Status != null) && (((Transmitter)transmitter).Status.inCharger))
                        {
                            if ((((Transmitter)transmitter).Id != null) && (((Transmitter)transmitter).FriendlyName != -1))
                                transmittersInCharger.Add(transmitter);
                            else
                                transmitterUnregisteredInCharger.Add(transmitter);
                        }
                        else if (((Transmitter)transmitter).Status != null)
                        {
                            if ((((Transmitter)transmitter).Id != null) && (((Transmitter)transmitter).FriendlyName != -1))
                                transmitterConnectedIsOnline.Add(transmitter);
                            else
                                transmitterUnregisteredInCharger.Add(transmitter);
                        }
                    }

                    // A second pass over Transmitters.Unregistered adds entries the first pass may
                    // not have placed. The Contains checks stop a transmitter from being added
                    // twice, since a friendly name of -1 already put many of them in the list.
                    foreach (ITransmitter transmitter in Transmitters.Unregistered)
                        if ((((Transmitter)transmitter).Status != null) || ((baseStationConnected != null) && (baseStationConnected.ConnectedStatus == BaseStationConnectedStatus.Connecting)))
                        {
                            if (!transmitterUnregistered.Contains(transmitter as ITransmitterReadOnly))
                                transmitterUnregistered.Add(transmitter as ITransmitterReadOnly);

                            if ((transmitter.Status != null) && ((Transmitter)transmitter).Status.inCharger)
                                if (!transmitterUnregisteredInCharger.Contains(transmitter as ITransmitterReadOnly))
                                    transmitterUnregisteredInCharger.Add(transmitter as ITransmitterReadOnly);
                        }
                }

                // The teach flag is copied as it is at this moment, so a later TeachBaseStation
                // call shows up only in the next snapshot.
                _connections = new ConnectionsSnapshot(teamlistOrTeamlistsSynchronized, _isBaseStationCanBeTeached, baseStationConnected, transmitters, transmittersInCharger,
                    transmitterConnectedIsOnline, transmitterUnregistered, transmitterUnregisteredInCharger);
            }
            finally
            {
                Monitor.Exit(_connectionsSyncRoot);
            }

            // _connections is read outside the lock here. Handlers receive whichever snapshot is
            // current at that moment and are run on the thread pool, never on the caller's thread.
            if (forceUpdate || (!_connections.Equals(old)))
                OnConnectionsChangeEvent(new EventArgs<IConnectionsSnapshot>(_connections));
        }
        /// <summary>
        /// Raises OnConnectionsChange with the given args on a pool thread. Each handler is
        /// wrapped, so an exception is logged and the remaining handlers still run.
        /// </summary>
        protected virtual void OnConnectionsChangeEvent(EventArgs<IConnectionsSnapshot> e)
        {
            EventHandler<EventArgs<IConnectionsSnapshot>> e1 = null;
            lock (this)
                e1 = this._OnConnectionsChange;
            if (e1 != null)
            {
                ThreadPool.QueueUserWorkItem(delegate(object state)
                {
                    foreach (EventHandler<EventArgs<IConnectionsSnapshot>> d in e1.GetInvocationList())
                    {
                        try
                        {
                            d(this, e);
                        }
                        catch (Exception exception)
                        {
                            Logger.HandleException(exception);
                        }
                    }
                }
                );
            }
        }
        #endregion //ConnectionsUpdate
        #endregion //Connections
        #endregion

        #region BaseStations
        #region BaseStations
        /// <summary>
        /// True only between BaseStationsUpdateAddresses adopting a slave and the next
        /// TeachBaseStation call.
        /// </summary>
        public bool IsBaseStationCanBeTeached
        {
            get { return _isBaseStationCanBeTeached; }
        }

        public void TeachBaseStation()
        {
            // Runs once per opportunity: the flag is cleared here and set again only when a slave
            // base station is adopted in BaseStationsUpdateAddresses.
            if (_isBaseStationCanBeTeached)
            {
                _isBaseStationCanBeTeached = false;
                Queue.Filtered = false;
                Queue.Enqueue(new Task(null, TaskType.BaseStationGetSettings, null));
            }
        }

        #region EnableBaseStationUpdates
        /// <summary>
        /// Read by BaseStationsUpdateAddresses each time addresses arrive, so a change affects only
        /// later address reports.
        /// </summary>
        public bool EnableBaseStationUpdates
        {
            get { return _enableBaseStationUpdates; }
            set { _enableBaseStationUpdates = value; }
        }
        #endregion //EnableBaseStationUpdates

        #region BaseStations
        /// <summary>
        /// The live base-station collection. Base-station methods take its SyncRoot before reading
        /// Connected or walking the list.
        /// </summary>
        public IBaseStationCollection BaseStations
        {
            get { return _baseStations; }
        }
        #endregion //BaseStations
        #endregion //BaseStations

        /// <summary>
        /// Queues a team-list read only while the connected station reports Connected. In any other
        /// state the call does nothing and reports nothing back.
        /// </summary>
        public void BaseStationRequestTeamlist()
        {
            lock (BaseStations.SyncRoot)
                if ((BaseStations.Connected != null) && (BaseStations.Connected.ConnectedStatus == BaseStationConnectedStatus.Connected))
                    Queue.Enqueue(new Task(null, TaskType.BaseStationGetTeamList, null));
        }

        /// <summary>
        /// Sends the master's stored team list back to the connected station with first argument 1
        /// and sets TeamListOpened to 1, the same pair TransmittersSearchFinalize uses. Nothing is
        /// sent when the master has no team list or its first row is empty.
        /// </summary>
        public void BaseStationReturnTeamlist()
        {
            lock (BaseStations.SyncRoot)
                if ((BaseStations.Connected != null) && (BaseStations.Connected.ConnectedStatus == BaseStationConnectedStatus.Connected) &&
                    (BaseStations.MasterBaseStation.TeamList !=null && BaseStations.MasterBaseStation.TeamList.Length > 0) &&
                    (BaseStations.MasterBaseStation.TeamList[0].Length > 0))
                {
                    // Logs the length of the first row only, which is the row the condition above
                    // checked.
                    LogWriter.AddMessage("BaseStationReturnTeamlist: " + BaseStations.MasterBaseStation.TeamList[0].Length);
                    Queue.Enqueue(
                        new Task
                            (
                                null,
                                TaskType.BaseStationSetTeamList,
                                new object[] { 1, BaseStations.MasterBaseStation.TeamList },
                                TaskType.BaseStationOkCallback,
                                null,
                                null
                            )
                        );
                    BaseStations.Connected.TeamListOpened = 1;
                }
        }

        /// <summary>
        /// Keeps Connected in step with availability. On connect, MakeBaseStation(null) creates a
        /// new station object only if none is set, so an existing record is kept; on disconnect,
        /// Connected is cleared. The forced update at the end raises the connections event even
        /// when nothing changed.
        /// </summary>
        public void BaseStationsUpdateConnected(bool isConnected)
        {
            lock (BaseStations.SyncRoot)
            {
                if (isConnected)
                {
                    if (BaseStations.Connected == null)
                        BaseStations.Connected = BaseStations.MakeBaseStation(null);
                }
                else if (BaseStations.Connected != null)
                    BaseStations.Connected = null;
            }

            ConnectionsUpdate(true);
        }

        /// <summary>
        /// Merges settings reported by the connected station into its stored record. A station that
        /// is not yet both registered and configured gets its fields filled from the device and
        /// saved, which also sets isChanged. A registered station instead has its encryption,
        /// credentials and team list reconciled with what is stored. Nothing happens without a
        /// connected station.
        /// </summary>
        public void BaseStationUpdateSettings(Team2.Communication.Interface.BsSettings settings)
        {
            bool isChanged = false;
            string messageLog = "HARDWAREMANAGER: BaseStationUpdateSettings";
            lock (BaseStations.SyncRoot)
            {
                if (BaseStations.Connected != null)
                {
                    IBaseStation baseStation = BaseStations.Connected;
                    lock (baseStation)
                    {
                        messageLog = messageLog
                                     + ", baseStation.IsRegistered=" + baseStation.IsRegistered.ToString()
                                     + ", baseStation.IsConfigured=" + baseStation.IsConfigured.ToString()
                                     + ", baseStaion.Addresses.Length="
                                     + ((baseStation.Addresses != null) ? baseStation.Addresses.Length.ToString() : "null")
                                     + ", baseStation.IsMaster=" + baseStation.IsMaster.ToString();

                        // Assigned first, so the rest of the method and later readers of Settings
                        // see the device's latest values even when nothing below is saved.
                        baseStation.Settings = settings;

                        // Station data from the device is copied into the record only while the
                        // station is not yet both registered and configured, and only once its
                        // addresses are known. After that, the stored values take precedence.
                        if ((!baseStation.IsRegistered) || (!baseStation.IsConfigured))
                        {
                            if (baseStation.Addresses != null)
                            {
                                using (IInternalDatastoreSession session = DatabaseManager.Instance.CreateDatastoreSession())
                                {
                                    if (baseStation.IsMaster)
                                    {
                                        baseStation.Channel = settings.Channel;
                                        // Both roles take the channel and nickname from the
                                        // device, and their name is generated from the serial
                                        // number rather than taken from the device. Only a master
                                        // also takes the ESSID and password.
                                        baseStation.Name = Defaults.GenerateEssId(baseStation.SerialNumber);
                                        baseStation.NickName = settings.Nickname;
                                        baseStation.EssId = settings.SSID;
                                        baseStation.Password = settings.Wifi_password;
                                        // A new master starts out synchronized only if no
                                        // transmitters exist, since any existing transmitter still
                                        // needs the new team list.
                                        baseStation.TXTeamListsSynchronized = (Transmitters as ITransmitterReadOnlyCollection).Count == 0;
                                    }
                                    else
                                    {
                                        baseStation.Channel = settings.Channel;
                                        baseStation.Name = Defaults.GenerateEssId(baseStation.SerialNumber);
                                        baseStation.NickName = settings.Nickname;
                                    }
                                    // Once the record is marked configured and registered, later
                                    // calls skip this block and go to the registered-station
                                    // checks instead.
                                    baseStation.IsConfigured = true;
                                    session.Save(baseStation);
                                    session.Commit();
                                }
                                isChanged = true;
                            }
                        }

                        // Every encryption value other than Open is folded to WPA, so the stored
                        // value is only ever one of those two. A station reporting some other
                        // secured mode therefore does not count as a change.
                        Team2.Communication.Interface.Wifi_encryption encryption = settings.Wifi_encryption == Team2.Communication.Interface.Wifi_encryption.Open ?
                            Team2.Communication.Interface.Wifi_encryption.Open : Team2.Communication.Interface.Wifi_encryption.WPA;
                        // Only registered records are updated. The check compares the folded
                        // value, so the record is written only when the choice between open and
                        // secured actually differs.
                        if (baseStation.IsRegistered && baseStation.Encryption != encryption)
                        {
                            messageLog = messageLog + ", encryption not the same";
                            using (IInternalDatastoreSession session = DatabaseManager.Instance.CreateDatastoreSession())
                            {
                                baseStation.Encryption = encryption;
                                session.Save(baseStation);
                                session.Commit();
                            }
                        }

                        if (baseStation.IsRegistered)
                        {
                            // A password or role mismatch between the stored record and the device
                            // causes the stored values to be written back into the settings
                            // object. The caller's settings instance is changed in place.
                            bool syncronizationNeeded = (baseStation.Password != settings.Wifi_password) || (!baseStation.IsMaster.Equals(settings.BS_Mode == Team2.Communication.Interface.BsMode.Master));
                            messageLog = messageLog + ", syncronizationNeeded " + syncronizationNeeded.ToString();
                            if (syncronizationNeeded)
                            {
                                settings.Area_code = CardioGXSettingsService.Settings.HardwareRegion;
                                settings.SSID = baseStation.EssId;
                                settings.Wifi_password = baseStation.Password;
                                settings.BS_Mode = (baseStation.IsMaster) ? Team2.Communication.Interface.BsMode.Master : Team2.Communication.Interface.BsMode.Slave;
                            }

                            // Compares the stored team list with one rebuilt from the current
                            // transmitters, and saves the rebuilt one when they differ. Nothing is
                            // sent to the device here.
                            Teamlist databaseTeamlist = new Teamlist(baseStation.TeamList);
                            Teamlist teamlist = new Teamlist(Transmitters.GenerateTeamlistForBaseStation());
                            if (!databaseTeamlist.Equals(teamlist))
                            {
                                using (IInternalDatastoreSession session = DatabaseManager.Instance.CreateDatastoreSession())
                                {
                                    baseStation.TeamList = teamlist.ToArray();
                                    session.Save(baseStation);
                                    session.Commit();
                                }
                            }
                        }
                    }
                }
            }

            // Written after the base-station locks are released, so logging does not lengthen the
            // time they are held.
            LogWriter.AddMessage(messageLog);

            // After the configuration changes, every transmitter is marked out of sync and a
            // team-list read is queued for each one in the charger, so they pick up the new
            // base-station addresses.
            if (isChanged)
            {
                SetTeamListSynchronizedFalse();

                lock (Transmitters.SyncRoot)
                {
                    // SetTeamListSynchronizedFalse rebuilt Connections just above, so the
                    // in-charger list reflects the statuses current at that moment.
                    foreach (ITransmitter transmitter in Connections.TransmittersInCharger)
                        Queue.Enqueue(new Task(null, TaskType.TransmitterGetTeamList, new object[] { transmitter.Address }));
                }
            }
        }

        /// <summary>
        /// Deletes a slave from storage and from the live collection under the manager's SyncRoot.
        /// It then marks every transmitter out of sync, because the team list expected on
        /// transmitters is built from the remaining stations' addresses.
        /// </summary>
        public void RemoveSlaveBaseStation(IBaseStation baseStation)
        {
            lock (this.SyncRoot)
            {
                using (IInternalDatastoreSession session = DatabaseManager.Instance.CreateDatastoreSession())
                {
                    // Only a registered slave is deleted from storage; an unregistered one is
                    // removed from the collection only.
                    if (baseStation.IsRegistered && !baseStation.IsMaster)
                        session.Delete(baseStation);

                    // The station is removed from the collection whether or not it was deleted
                    // from storage, and the commit that follows closes the same session.
                    this.BaseStations.Remove(baseStation);

                    session.Commit();
                }
                this.SetTeamListSynchronizedFalse();
            }
        }

        public void RemoveMasterBaseStation()
        {
            lock (this.SyncRoot)
            {
                // The service is stopped before the records are deleted, so no callbacks arrive
                // while the collection is being emptied.
                _service.Stop();

                using (IInternalDatastoreSession session = DatabaseManager.Instance.CreateDatastoreSession())
                {
                    // Iterates over a copy because the loop removes items from BaseStations.
                    foreach (IBaseStation baseStation in new List<IBaseStation>((IEnumerable<IBaseStation>)this.BaseStations))
                    {
                        if (baseStation.IsRegistered)
                            session.Delete(baseStation);

                        this.BaseStations.Remove(baseStation);
                    }
                    BaseStations.Connected = null;
                    // ClearLatestFinderMessage also resets the discovery-in-progress flag, which
                    // leaves the timer free to start a new discovery.
                    ClearLatestFinderMessage();
                    session.Commit();
                }

                // Every transmitter is marked out of sync, since none of the removed stations'
                // addresses remain in the team list expected on transmitters.
                SetTeamListSynchronizedFalse();

                // Filtering is turned on once no base station remains configured.
                Queue.Filtered = true;
            }
        }

        #region BaseStationsUpdateAddresses
        /// <summary>
        /// Handles an address report from the connected station. While the station's record is both
        /// registered and configured, only a log entry is written. Only the first entry of
        /// e.Addresses is used. Otherwise one of three routes follows: a known master reconnects
        /// and stale stations are pruned; an existing master adopts the connected station as a
        /// slave; or, with no master, the connected station becomes the master.
        /// </summary>
        public void BaseStationsUpdateAddresses(object sender, BaseStationAddressesEventArgs e)
        {
            lock (_baseStations.SyncRoot)
            {
                string messageLog = "HARDWAREMANAGER BASESTATIONS: BaseStationsUpdateAddresses";
                if (_baseStations.Connected != null)
                {
                    // Updates with no addresses are ignored and return inside the lock, skipping
                    // the ConnectionsUpdate at the end.
                    if ((e.Addresses == null) || (e.Addresses.Length == 0))
                        return;

                    messageLog += "_basestations.Connected.IsRegistered: " + _baseStations.Connected.IsRegistered +
                        "\n\t_basestations.Connected.IsConfigured: " + _baseStations.Connected.IsConfigured +
                        "\n\t_basestations.Connected.Addresses: ";
                    if (_baseStations.Connected.Addresses != null)
                        messageLog += _baseStations.Connected.Addresses.Length + "\n";
                    else
                        messageLog += "null\n";
                    messageLog += "_baseStations.Connected.TeamList: ";
                    if (_baseStations.Connected.TeamList != null)
                        messageLog += _baseStations.Connected.TeamList.Length + "\n";
                    else
                        messageLog += "null\n";


                    messageLog +=
                        "\te.Addresses.Length: " + e.Addresses.Length + "\n";
                    if (e.Addresses[0] != null)
                        messageLog += "e.Addresses[0].macRadio_addresses.Count" +
                                e.Addresses[0].macRadio_addresses.Count;

                    LogWriter.AddMessage(messageLog);

                    if ((!_baseStations.Connected.IsRegistered) || (!_baseStations.Connected.IsConfigured))
                    {
                        List<string> serialNumbers = new List<string>();
                        // Looks the reported serial number up among the stored stations. A hit
                        // means the station was seen before, and only a hit that is a master is
                        // treated as the master reconnecting.
                        IBaseStation obsoleteBaseStation = BaseStations[e.Addresses[0].serialNbr];
                        IBaseStation masterBaseStation = (obsoleteBaseStation != null) && (obsoleteBaseStation.IsMaster) ? obsoleteBaseStation : null;

                        // Collects the serial numbers to keep. Example: stored master S1 with
                        // ESSID Net, slave S2 with ESSID NET, and slave S3 with ESSID Other. A
                        // report from S1 keeps S1 and S2, since the ESSID match ignores case, so
                        // S3 is pruned below.
                        if (masterBaseStation != null)
                            foreach (IBaseStation baseStation in BaseStations)
                                if (((baseStation.IsMaster) && (baseStation.SerialNumber == e.Addresses[0].serialNbr)) ||
                                    ((!baseStation.IsMaster) && (baseStation.EssId.Equals(masterBaseStation.EssId, StringComparison.InvariantCultureIgnoreCase))))
                                    serialNumbers.Add(baseStation.SerialNumber);

                        if (obsoleteBaseStation != null)     // master or slave
                        {
                            if (masterBaseStation != null)  // master
                            {
                                Queue.Filtered = false;
                                using (IInternalDatastoreSession session = DatabaseManager.Instance.CreateDatastoreSession())
                                {
                                    // Keeps the reconnected master and the slaves that share its
                                    // ESSID. Every other station with a serial number, and any
                                    // other master, is deleted. Stations with no serial number are
                                    // kept.
                                    foreach (IBaseStation baseStation in new List<IBaseStation>((IEnumerable<IBaseStation>)BaseStations))
                                        if ((!serialNumbers.Contains(baseStation.SerialNumber)) && (!String.IsNullOrEmpty(baseStation.SerialNumber)) ||
                                            ((baseStation.IsMaster) && (baseStation != obsoleteBaseStation)))
                                        {
                                            session.Delete(baseStation);
                                            BaseStations.Remove(baseStation);
                                        }
                                    // The stored master record replaces whatever object Connected
                                    // held. Its serial number, addresses and role are refreshed
                                    // from the report before it is saved.
                                    BaseStations.Connected = masterBaseStation;
                                    masterBaseStation.SerialNumber = e.Addresses[0].serialNbr;
                                    masterBaseStation.Addresses = e.Addresses[0].macRadio_addresses.ToArray();
                                    masterBaseStation.IsMaster = true;
                                    session.Save(masterBaseStation);
                                    session.Commit();
                                }
                                // The method returns early, inside the lock, after running its own
                                // ConnectionsUpdate, so the update at the end of the method does
                                // not run a second time.
                                Queue.Enqueue(new Task(null, TaskType.BaseStationGetSettings, null));
                                ConnectionsUpdate();
                                return;
                            }
                            else                            // slave
                            {
                                // A known slave turns filtering on but does not return. The
                                // adoption logic below still runs and may turn filtering off
                                // again.
                                Queue.Filtered = true;
                            }
                        }
                        
                        // True when any master exists in the collection, not only when the
                        // connected station itself is the master.
                        bool isMaster = !(_baseStations.MasterBaseStation == null);
                        if (isMaster)
                        {
                            // At most 3 base stations are tracked when adopting another one as a
                            // slave. Beyond that, or with updates disabled, queue filtering is
                            // turned on instead.
                            if ((EnableBaseStationUpdates) && (BaseStations.Count <= 3))
                            {
                                // Reuses the stored record for this serial number when there is
                                // one, otherwise the Connected object, so a station seen before
                                // keeps its record. Under the count check above, a collection of 3
                                // stations still adopts; one of 4 turns filtering on.
                                var settableBaseStation = null as IBaseStation;
                                if (BaseStations[e.Addresses[0].serialNbr] != null)
                                    settableBaseStation = BaseStations[e.Addresses[0].serialNbr];
                                else
                                    settableBaseStation = BaseStations.Connected;
                                using (IInternalDatastoreSession session = DatabaseManager.Instance.CreateDatastoreSession())
                                {
                                    BaseStations.Connected = settableBaseStation;
                                    var master = _baseStations.MasterBaseStation;
                                    settableBaseStation.SerialNumber = e.Addresses[0].serialNbr;
                                    settableBaseStation.Addresses = e.Addresses[0].macRadio_addresses.ToArray();
                                    // The adopted station is stored as a slave and given the
                                    // master's ESSID and password, so it joins the same network.
                                    settableBaseStation.IsMaster = false;
                                    settableBaseStation.EssId = master.EssId;
                                    settableBaseStation.Password = master.Password;
                                    session.Save(settableBaseStation);
                                    session.Commit();
                                }
                                // Opens the teach window that IsBaseStationCanBeTeached reports;
                                // TeachBaseStation closes it again.
                                _isBaseStationCanBeTeached = true;
                                Queue.Filtered = false;
                                _service.Queue.Enqueue(new Task(null, TaskType.BaseStationGetSettings, null));
                            }
                            else
                            {
                                Queue.Filtered = true;
                            }
                        }
                        else if (EnableBaseStationUpdates)
                        {
                            // With no master anywhere, the connected station becomes master in
                            // memory only, and nothing is saved here. Because Addresses is now
                            // set, BaseStationUpdateSettings can save the record once settings
                            // arrive while it is not yet both registered and configured.
                            IBaseStation connected = BaseStations.Connected;
                            Queue.Filtered = false;
                            connected.SerialNumber = e.Addresses[0].serialNbr;
                            connected.Addresses = e.Addresses[0].macRadio_addresses.ToArray();
                            connected.IsMaster = true;
                            Queue.Enqueue(new Task(null, TaskType.BaseStationGetSettings, null));
                        }
                        else
                        {
                            Queue.Filtered = true;
                        }
                    }
                }
            }

            // Rebuilds the connections snapshot on every path except the early returns above.
            ConnectionsUpdate();
        }
        #endregion //BaseStationsUpdateAddresses

        #region BaseStationsTeamListReceived
        public void BaseStationsTeamListReceived(object sender, BaseStationTeamlistEventArgs e)
        {
        }
        #endregion //BaseStationsTeamListReceived
        #region BaseStationSetTeamList
        /// <summary>
        /// Sends a team list built by the caller to the connected station with first argument 1,
        /// then sets TeamListOpened to 1. Nothing is sent when there is no station, when it is not
        /// in Connected state, or when the list is null or empty.
        /// </summary>
        public void BaseStationSetTeamList(Teamlist team_list)
        {
            lock (BaseStations.SyncRoot)
                if ((BaseStations.Connected != null) && (BaseStations.Connected.ConnectedStatus == BaseStationConnectedStatus.Connected) && (team_list != null) && (team_list.Count > 0))
                {
                    LogWriter.AddMessage("BaseStationSetTeamList: team_list.Count=" + team_list.Count);
                    Queue.Enqueue(
                        new Task
                            (
                                null,
                                TaskType.BaseStationSetTeamList,
                                new object[] { 1, team_list.ToArray() },
                                TaskType.BaseStationOkCallback,
                                null,
                                null
                            )
                        );
                    BaseStations.Connected.TeamListOpened = 1;
                }
        }
        #endregion //BaseStationSetTeamList

        /// <summary>
        /// Changes the credentials and role of a registered station that is in the collection. All
        /// three strings must be non-empty; otherwise the call returns without changes.
        /// </summary>
        public void BaseStationSetSettings(IBaseStation baseStation, string name, string essId, string wLanPassword, bool isMaster)
        {
            lock (_baseStations.SyncRoot)
            {
                if ((baseStation != null) && baseStation.IsRegistered && (_baseStations.Contains(baseStation)))
                {
                    if ((String.IsNullOrEmpty(name)) ||
                        (String.IsNullOrEmpty(essId)) ||
                        (String.IsNullOrEmpty(wLanPassword)))
                        return;
                    // A master's name must equal its ESSID; otherwise the change is rejected
                    // without saving.
                    if ((isMaster) && (!name.Equals(essId)))
                        return;
                    bool changed = false;
                    using (IInternalDatastoreSession session = DatabaseManager.Instance.CreateDatastoreSession())
                    {
                        if (baseStation.EssId != essId)
                        {
                            baseStation.EssId = essId;
                            changed = true;
                        }
                        if (baseStation.Password != wLanPassword)
                        {
                            baseStation.Password = wLanPassword;
                            changed = true;
                        }
                        if (baseStation.IsMaster != isMaster)
                        {
                            baseStation.IsMaster = isMaster;
                            changed = true;
                        }
                        session.Save(baseStation);
                        session.Commit();
                    }
                    // The record is saved even when nothing differs. A settings read, with
                    // BaseStationGetSettingsCallback as its callback type, is queued only when
                    // some field changed.
                    if (changed)
                        Queue.Enqueue(new Task(null, TaskType.BaseStationGetSettings, null, TaskType.BaseStationGetSettingsCallback, null, null));
                }
            }
        }
        #endregion //BaseStations

        #region DeviceUpdateStatus
        /// <summary>
        /// Applies a new status to the device it belongs to and updates which transmitters count as
        /// live. isChanged is taken before the status is overwritten and decides whether the change
        /// event fires; the status write itself also runs for dongles during a search. A null
        /// device makes the call do nothing, so a Disconnect with no connected device changes
        /// nothing here.
        /// </summary>
        public void DeviceUpdateStatus(object sender, DeviceStatusEventArgs e)
        {
            if (e.Device != null)
            {
                bool isChanged = (!Common.Equals(e.Device.Status, e.Status));
                // While searching, dongle status is applied even when unchanged, so transmitters
                // are picked up each time.
                if (((_activity == Activity.Searching) && (e.Device.Type == DeviceType.Dongle)) || (!Common.Equals(e.Device.Status, e.Status)))
                {
                    e.Device.Status = e.Status;
                    // e.Device.Status was just set to e.Status, so this is the null check on the
                    // new status. Only the first row of ConnectedTransmitters is read.
                    if ((e.Device.Status != null) && (e.Status.ConnectedTransmitters != null) && (e.Status.ConnectedTransmitters.Length > 0) && (e.Status.ConnectedTransmitters[0] != null))
                    {
                        List<ulong> addresses = new List<ulong>();
                        // Copied into a list so the address set can be searched for duplicates and
                        // for membership below.
                        addresses.AddRange(e.Status.ConnectedTransmitters[0]);
                        bool duplicates = false;
                        foreach (ulong addr in addresses)
                        {
                            // Quadratic scan; the first repeated address logs once and raises the
                            // duplicates event once per status update.
                            if (addresses.FindAll(delegate(ulong tempAddr) { return tempAddr.Equals(addr); }).Count > 1)
                            {
                                LogWriter.AddMessage("DeviceUpdateStatus: ##Error: spotted a duplicate TX in BS status!");
                                duplicates = true;
                                break;
                            }
                        }
                        if (duplicates)
                            OnBaseStationStatusDuplicatesEvent();

                        // Example: the station reports addresses A and B while the collection
                        // holds A, B and C. Only C loses its Status and Settings; A and B keep
                        // theirs until their own replies update them.
                        lock (Transmitters.SyncRoot)
                        {
                            // Transmitters missing from the base station's connected list lose
                            // their status and settings, so they show as offline.
                            foreach (ITransmitterReadOnly transmitter in Transmitters)
                                if (!addresses.Contains(transmitter.Address))
                                {
                                    ((Transmitter)transmitter).Status = null;
                                    ((Transmitter)transmitter).Settings = null;
                                }
                        }
                    }
                    else
                    {
                        // A null status, or one with no connected transmitters, takes every
                        // transmitter offline.
                        lock (Transmitters.SyncRoot)
                        {
                            foreach (ITransmitterReadOnly transmitter in Transmitters)
                            {
                                ((Transmitter)transmitter).Status = null;
                                ((Transmitter)transmitter).Settings = null;
                            }
                        }
                    }

                    // Forced, so both snapshot events fire after every applied status even when
                    // the rebuilt snapshots compare equal.
                    RuntimeInformationUpdate(true);
                }

                if (isChanged)
                    OnBaseStationStatusChangedEvent(e);

                // Queued on every status report that has a device, whether or not the status
                // changed.
                TransmittersRequestInfo();

                // During a search, each connected address that is unknown, unregistered or still
                // unnamed gets a status request and a settings request. When those replies are
                // handled, TransmitterGet creates an entry for any unknown address.
                if ((_activity == Activity.Searching) &&
                    (e.Status != null) && (e.Status.ConnectedTransmitters != null) && (e.Status.ConnectedTransmitters.Length > 0) && (e.Status.ConnectedTransmitters[0] != null))
                    foreach (ulong address in e.Status.ConnectedTransmitters[0])
                        if ((Transmitters[address] == null) || (!Transmitters[address].IsRegistered) || (Transmitters[address].FriendlyName == -1))
                        {
                            Queue.Enqueue(new Task(null, TaskType.TransmitterGetStatus, new object[] { address }));
                            Queue.Enqueue(new Task(null, TaskType.TransmitterGetSettings, new object[] { address }));
                        }
            }
        }
        #endregion //DeviceUpdateStatus

        #region Flash

        /// <summary>
        /// Live transmitter collection. Its SyncRoot is the innermost lock in the snapshot updates,
        /// and TransmitterGet adds stored or new entries to it on demand.
        /// </summary>
        private ITransmitterCollection _transmitters;
        /// <summary>
        /// Stored transmitters, loaded once in the constructor. TransmitterGet copies entries from
        /// here into the live collection and drops any marked Deleted.
        /// </summary>
        private ITransmitterCollection _databaseTransmitters;
        /// <summary>
        /// The finished and interrupt handlers take and clear this field under
        /// _applyingTxSettingsTransmitterSyncRoot, so at most one of them acts on a given
        /// transmitter.
        /// </summary>
        private ITransmitter _applyingTxSettingsTransmitter;
        private object _applyingTxSettingsTransmitterSyncRoot = new object();
        /// <summary>
        /// The transmitter being activated, set by TransmittersSearchActivate. A new activation
        /// replaces it, so only one activation is tracked at a time.
        /// </summary>
        private ITransmitter _activatingTransmitter;
        private object _activatingTransmitterSyncRoot = new object();

        #endregion //Flash

        #region BaseStation file activity

        /// <summary>
        /// Serializer for the finder-message cache file. It is built once in the constructor and
        /// shared by the read and write helpers.
        /// </summary>
        private XmlSerializer _xmlBsMessageSerializer;

        private Team2.Communication.Interface.BsFinderMessage TryGetLatestFinderMessage()
        {
            Team2.Communication.Interface.BsFinderMessage finderMessage = null;

            // Cache file of the last finder message. Any read or parse error yields null, which
            // leads to a new discovery.
            string path = Path.Combine(CardioGXSettingsService.Settings.AppDataDirectory, "LatestFinderMessage.cache");
            try
            {
                using (TextReader reader = new StreamReader(path))
                {
                    // The as cast gives null for any other root object, so unexpected file content
                    // behaves like a missing file.
                    finderMessage = _xmlBsMessageSerializer.Deserialize(reader) as Team2.Communication.Interface.BsFinderMessage;
                    reader.Close();
                }
            }
            catch { }

            return finderMessage;
        }

        /// <summary>
        /// Writes the current static finder message to the cache file that InitializeService reads
        /// at startup, replacing the file's earlier content.
        /// </summary>
        private void TrySaveLatestFinderMessage()
        {
            string path = Path.Combine(CardioGXSettingsService.Settings.AppDataDirectory, "LatestFinderMessage.cache");
            try
            {
                // Write errors are ignored; the cache then keeps its previous content or stays
                // absent.
                using (TextWriter writer = new StreamWriter(path))
                {
                    _xmlBsMessageSerializer.Serialize(writer, _latestFinderMessage);
                    writer.Close();
                }
            }
            catch { }
        }

        #endregion //BaseStation file activity

        #region HardwareManager Engine

        #region Varibles

        /// <summary>
        /// Set by the finder-response and settings handlers, and by the connection handler after a
        /// reboot. State exposes it read-only.
        /// </summary>
        private ManagerState _state;
        /// <summary>
        /// Static lock taken when starting the connection-check thread and when Dispose joins that
        /// thread.
        /// </summary>
        private static volatile object _checkConnectionSyncRoot = new object();

        private bool isUsedCachedValue = true;
        /// <summary>
        /// Set by BaseStationClientStopped. DisconnectService and CleanupFactories reset it and
        /// then wait on it for at most disconnectTimeout.
        /// </summary>
        private ManualResetEvent disconnectEvent = new ManualResetEvent(false);
        /// <summary>
        /// Upper bound in milliseconds on those waits. After 5000 ms the caller goes on whether or
        /// not the event was set.
        /// </summary>
        private int disconnectTimeout = 5000;
        /// <summary>
        /// True while the latest discovery found a station that is really unconfigured. While it is
        /// set, status timestamps are not refreshed, the timer does not poll status, and the timer
        /// starts no further discovery for unconfigured stations.
        /// </summary>
        private bool _configuringBaseStationState = false;
        /// <summary>
        /// Marks the first half of the settings exchange. It is set when new settings are sent to
        /// the station and cleared on the next settings reply, which then applies them.
        /// </summary>
        private bool _setSettingsBaseStationState = false;
        /// <summary>
        /// True from the moment the timer queues a discovery until LatestFinderMessage is assigned
        /// or ClearLatestFinderMessage runs. It stops the timer from queuing overlapping
        /// discoveries.
        /// </summary>
        private bool _findingBaseStationMessageState = false;
        /// <summary>
        /// 90000 ms, that is 90 seconds, with no base-station status before the connection is
        /// treated as lost.
        /// </summary>
        private readonly TimeSpan BS_STATUS_TIMEOUT = new TimeSpan(0, 0, 0, 0, 90000);

        /// <summary>
        /// Discovery results from the latest finder response, after filtering. The field is static,
        /// so the results outlive a disposed instance.
        /// </summary>
        private static List<Team2.Communication.Interface.BsFinderMessage> _finderMessages;
        /// <summary>
        /// Static like _finderMessages, so a new instance sees the previous value until
        /// InitializeService replaces it with the cached file's content.
        /// </summary>
        private static Team2.Communication.Interface.BsFinderMessage _latestFinderMessage;

        #region Public
        /// <summary>
        /// Raised through InvokeAsync by _OnBaseStationReset.
        /// </summary>
        private Event<EventArgs> _onBaseStationReset = new Event<EventArgs>();

        /// <summary>
        /// Set by InitializeService and cleared by DisconnectService and Dispose;
        /// InstanceInitialized reads it.
        /// </summary>
        public static bool _initialized = false;

        /// <summary>
        /// Thread started by CheckConnectionToBaseStation(callback). Dispose joins it and aborts it
        /// if it has not ended after 1 s.
        /// </summary>
        private Thread _checkConnectionToBSThread = null;

        /// <summary>
        /// Starts at MaxValue, so DateTime.Now minus it is negative and the 90 s loss check cannot
        /// fire before the first status has been recorded.
        /// </summary>
        private DateTime _baseStationStatusTimestamp = DateTime.MaxValue;

        #endregion //Public

        #endregion //Varibles

        #region Atributs

        /// <summary>
        /// Reports the phase the base-station handlers last recorded. Within this class, only the
        /// Rebooting check in _OnBaseStationConnection reads it.
        /// </summary>
        public ManagerState State
        {
            get { return _state; }
        }

        /// <summary>
        /// Any assignment, null included, ends the discovery-in-progress state; this is how a
        /// finder response frees the timer to act again.
        /// </summary>
        public Team2.Communication.Interface.BsFinderMessage LatestFinderMessage
        {
            get { return _latestFinderMessage; }
            set
            {
                _latestFinderMessage = value;
                _findingBaseStationMessageState = false;
            }
        }

        /// <summary>
        /// Example: the latest discovery lists one Master and one Unconfigured station, so the
        /// first test is true. With no discovery yet, the first test is false and only the stored
        /// records decide.
        /// </summary>
        private bool HasUnconfiguredBaseStations()
        {
            // Unconfigured if the latest discovery reported an unconfigured station or any stored
            // station is not configured.
            bool MasterUnconfigured = _finderMessages != null && _finderMessages.Exists
                            (
                                delegate(Team2.Communication.Interface.BsFinderMessage message)
                                {
                                    return
                                        message.BS_Mode == Team2.Communication.Interface.BsMode.Unconfigured;
                                }
                            );

            bool SlaveUnconfigured = false;

            foreach (IBaseStation baseStation in _baseStations)
                if (!baseStation.IsConfigured)
                {
                    SlaveUnconfigured = true;
                    break;
                }
            return MasterUnconfigured | SlaveUnconfigured;
        }


        #endregion //Atributs

        #region Methods

        #region HardwareManager
        /// <summary>
        /// Queues the indication on the service queue directly, passing the enum value as an int;
        /// nothing checks that the address is known.
        /// </summary>
        public void SetTransmitterIndication(ulong address, TransmitterIndication indication)
        {
            _service.Queue.Enqueue(new Task(null, TaskType.TransmitterSetIndication, new object[] { address, (int)indication }));
        }

        #region SyncRoot
        public object SyncRoot
        {
            get { return _syncRoot; }
        }
        #endregion //SyncRoot

        #region BaseStationStatusTimestamp
        /// <summary>
        /// Updated when a status arrives, or when the station becomes available outside
        /// configuration. The timer compares it with the current time for loss detection.
        /// </summary>
        public DateTime BaseStationStatusTimestamp
        {
            get { return _baseStationStatusTimestamp; }
            set { _baseStationStatusTimestamp = value; }
        }
        #endregion //BaseStationStatusTimestamp

        #region InstanceReadOnly

        /// <summary>
        /// Same singleton as Instance, typed as the read-only interface; reading it creates the
        /// manager if needed.
        /// </summary>
        public static IHardwareManagerReadOnly InstanceReadOnly
        {
            get
            {
                return HardwareManager.Instance;
            }
        }

        #endregion //InstanceReadOnly
        #region Instance
        static object _syncRootStatic = new object();

        /// <summary>
        /// Disposes and clears the singleton, so the next Instance read builds a new manager.
        /// </summary>
        internal static void DisposeInstance()
        {
            // Double-checked locking on the volatile _instance; the second check stops two threads
            // from both disposing it.
            if (_instance != null)
                lock (_syncRootStatic)
                    if (_instance != null)
                    {
                        _instance.Dispose();
                        _instance = null;
                    }
        }

        internal static bool InstanceInitialized
        {
            get { return HardwareManager._initialized; }
        }

        internal static IHardwareManager Instance
        {
            get
            {
                // Lazily created singleton, using the same double-checked locking on the volatile
                // field.
                if (_instance == null)
                    lock (_syncRootStatic)
                        if (_instance == null)
                            _instance = new HardwareManager();
                return HardwareManager._instance;
            }
        }

        /// <summary>
        /// Builds the collections and the finder-message serializer, loads stored transmitters and
        /// base stations, creates the service without starting it, copies stored transmitters into
        /// the live collection, and creates the timer disarmed. Any exception is wrapped, so a
        /// failed datastore load surfaces from Instance as "Can't create HardwareManager".
        /// </summary>
        private HardwareManager()
        {
            try
            {
                _transmitters = new TransmitterCollection();
                _baseStations = new BaseStationCollection();
                _databaseTransmitters = new TransmitterCollection();
                _xmlBsMessageSerializer = new XmlSerializer(typeof(Team2.Communication.Interface.BsFinderMessage));

                using (IInternalDatastoreSession session = DatabaseManager.Instance.CreateDatastoreSession())
                {
                    session.Load(_databaseTransmitters);
                    session.Load(_baseStations);
                }

                _service = new Service(this);

                // Stored transmitters with address 0 are skipped and not loaded into the live
                // collection.
                foreach (ITransmitter transmitter in _databaseTransmitters)
                    if (transmitter.Address > 0)
                        TransmitterGet(transmitter.Address);

                _hardwareBackgroundRequestingPeriod = 30000;
                // Created disarmed (due time and period -1); InitializeService or CurrentActivity
                // arms it.
                _hardwareBackgroundRequestingTimer = new System.Threading.Timer(new TimerCallback(HardwareBackgroundRequesting), null, -1, -1);
            }
            catch (Exception ex)
            {
                throw new Exception("Can't create HardwareManager", ex);
            }
        }
        #endregion //Instance

        #region Queue
        /// <summary>
        /// Returns the service's queue, which is null until the service has started once.
        /// </summary>
        public ITaskQueue Queue
        {
            get
            {
                return _service.Queue;
            }
        }
        #endregion //Queue
        #region CurrentActivity
        /// <summary>
        /// Each handled activity sets the period to 30000 ms and re-arms the timer with that as its
        /// due time, so setting the activity pushes the next tick a full 30 s away. Values outside
        /// the three cases leave the timer as it is.
        /// </summary>
        public Activity CurrentActivity
        {
            get
            {
                Activity Result;
                lock (SyncRoot)
                    Result = _activity;
                return Result;
            }
            set
            {
                lock (SyncRoot)
                {
                    _activity = value;
                    switch (_activity)
                    {
                        case Activity.None:
                            _hardwareBackgroundRequestingPeriod = 30000;
                            _hardwareBackgroundRequestingTimer.Change(_hardwareBackgroundRequestingPeriod, _hardwareBackgroundRequestingPeriod);
                            break;
                        case Activity.Searching:
                            _hardwareBackgroundRequestingPeriod = 30000;
                            _hardwareBackgroundRequestingTimer.Change(_hardwareBackgroundRequestingPeriod, _hardwareBackgroundRequestingPeriod);
                            break;
                        case Activity.Downloading:
                            _hardwareBackgroundRequestingPeriod = 30000;
                            _hardwareBackgroundRequestingTimer.Change(_hardwareBackgroundRequestingPeriod, _hardwareBackgroundRequestingPeriod);
                            break;
                    }
                }
            }
        }
        #endregion //CurrentActivity

        #region RuntimeInformationUpdate
        private void RuntimeInformationUpdate()
        {
            RuntimeInformationUpdate(false);
        }

        /// <summary>
        /// Connections are rebuilt before batteries. Each takes its own lock in turn, so the two
        /// locks are never held together here.
        /// </summary>
        private void RuntimeInformationUpdate(bool forceUpdate)
        {
            ConnectionsUpdate(forceUpdate);
            BatteriesUpdate(forceUpdate);
        }
        #endregion //RuntimeInformationUpdate
        #region GenerateTeamlistForTransmitter
        /// <summary>
        /// Builds the team list a transmitter should hold: every address of every base station,
        /// each with parameter 0. Example: stations with 2 and 3 addresses give 5 items, and a
        /// station whose Addresses is null adds none.
        /// </summary>
        private Teamlist GenerateTeamlistForTransmitter()
        {
            Teamlist result = new Teamlist();

            lock (_baseStations.SyncRoot)
                foreach (IBaseStation baseStation in _baseStations)
                    if (baseStation.Addresses != null)
                        foreach (ulong address in baseStation.Addresses)
                            result.Add(new Teamlist.Item(address, 0));
            return result;
        }
        #endregion //GenerateTeamlistForTransmitter
        #endregion //HardwareManager
        #endregion //Methods

        #endregion //HardwareManager Engine

        #region Service

        #region Class Service

        /// <summary>
        /// Owns the WCF side: an in-process service host, a request channel, a duplex channel whose
        /// callbacks go to the manager, and the task queue built on them. Start and Stop bring
        /// these up and down under a static lock. The two channel factories survive Stop and are
        /// closed only by Dispose.
        /// </summary>
        internal class Service : IService, IDisposable
        {
            #region Constructor
            public Service(HardwareManager manager)
            {
                _manager = manager;
                // The callback object is built once around the manager and reused by every duplex
                // factory this service creates.
                _instanceContext = new InstanceContext(new Team2InnerServiceCallback(_manager));
            }
            #endregion //Constructor

            #region Queue

            public ITaskQueue Queue
            {
                get { return _queue; }
            }

            #endregion //Queue

            #region Variable

            /// <summary>
            /// Static, so Start, Stop and Connect serialize across every Service object, not just
            /// this one.
            /// </summary>
            private static volatile object _startedLock = new object();
            /// <summary>
            /// Static lock shared by Connect and Disconnect, so a connect sequence and a disconnect
            /// never overlap.
            /// </summary>
            private static volatile object _deviceLock = new object();

            /// <summary>
            /// Net.tcp binding with security off, wrapped once and shared by both channel
            /// factories.
            /// </summary>
            private System.ServiceModel.Channels.CustomBinding _binding = new System.ServiceModel.Channels.CustomBinding(new NetTcpBinding(System.ServiceModel.SecurityMode.None));

            private IHardwareManager _manager;
            private InstanceContext _instanceContext;
            private IsolatedServiceHost _host;
            private ChannelFactory<Team2.Communication.Interface.ITeam2InnerServiceR> _serviceProxyFactory;
            private Team2.Communication.Interface.ITeam2InnerServiceR _serviceProxy;
            private DuplexChannelFactory<Team2.Communication.Interface.ITeam2InnerService> _proxyFactory;
            private Team2.Communication.Interface.ITeam2InnerService _proxy;
            /// <summary>
            /// Rebuilt on each successful InternalStart and disposed by InternalStop; the field
            /// still holds the disposed object afterwards.
            /// </summary>
            private ITaskQueue _queue;
            /// <summary>
            /// Set true only by the start task's success callback. It is cleared on that task's
            /// timeout and at the end of InternalStop.
            /// </summary>
            private bool _started;

            #endregion //Variables

            #region Implementation of IDisposable

            /// <summary>
            /// Stops the service if it is started, then closes both factories, so a later Start
            /// creates new factories.
            /// </summary>
            public void Dispose()
            {
                Stop();
                CleanupFactories();
            }

            #endregion //Implementation of IDisposable

            #region Activity

            private void InternalStart()
            {
                // An old host from a previous start is closed before a new one is created, so only
                // one host is open at a time.
                if (_host != null)
                    _host.Close();

                // This local shadows the manager's _waitingForCallback field, so the wait below
                // depends only on the two callbacks of the start task and not on the outer field.
                bool _waitingForCallback=false;

                try
                {
                    _host = new IsolatedServiceHost(typeof(Team2.Communication.Team2Service));
                    _host.Open();

                    // A factory is rebuilt only when it is missing or faulted; an existing factory
                    // that is not yet open is opened in place and must reach Opened, or start
                    // fails.
                    if (_serviceProxyFactory == null || _serviceProxyFactory.State==System.ServiceModel.CommunicationState.Faulted)
                        _serviceProxyFactory = new ChannelFactory<Renridor.Team2.Communication.Interface.ITeam2InnerServiceR>(
                            _binding, InnerServiceAddress);
                    else if (_serviceProxyFactory.State != System.ServiceModel.CommunicationState.Opened)
                    {
                        _serviceProxyFactory.Open();
                        if (_serviceProxyFactory.State != System.ServiceModel.CommunicationState.Opened)
                        {
                            LogWriter.AddMessage("SERVICE: InternalStart error: can't create serviceProxyFactory");
                            throw new Exception("Can't create serviceProxyFactory!");
                        }
                    }
                    _serviceProxy = _serviceProxyFactory.CreateChannel();
                    // Mono: a net.tcp duplex channel opened before any other hangs in its preamble.
                    ((System.ServiceModel.Channels.IChannel)_serviceProxy).Open();
                    if (_proxyFactory == null || _proxyFactory.State==System.ServiceModel.CommunicationState.Faulted)
                        _proxyFactory = new DuplexChannelFactory<Renridor.Team2.Communication.Interface.ITeam2InnerService>
                            (_instanceContext, _binding, InnerServiceAddress);
                    else if (_proxyFactory.State != System.ServiceModel.CommunicationState.Opened)
                    {
                        _proxyFactory.Open();
                        if (_proxyFactory.State != System.ServiceModel.CommunicationState.Opened)
                        {
                            LogWriter.AddMessage("SERVICE: InternalStart error: can't create proxyFactory");
                            throw new Exception("Can't create proxyFactory!");
                        }
                    }
                    _proxy = _proxyFactory.CreateChannel();
                    // A new queue is built on the newly created channels, so tasks from a previous
                    // run are not carried over.
                    _queue = new TaskQueue(_manager, _proxy, _serviceProxy);

                    _waitingForCallback = true;

                    // Reset before the start task, so no device is reported connected until a
                    // start-client reply sets it again.
                    _manager.Connected = DeviceType.None;
                    _queue.Enqueue(new Task(
                                       null,
                                       TaskType.ServiceDoStart,
                                       new object[] { true, true },
                                       TaskType.ServiceIsStarted,
                                       null,
                                       null,
                                       delegate(object sender, EventArgs e)
                                       {
                                           LogWriter.AddMessage("SERVICE: InternalStart onSuccess _started true");
                                           _started = true;
                                           _waitingForCallback = false;
                                       },
                                       delegate(object sender, EventArgs e)
                                       {
                                           LogWriter.AddMessage("SERVICE: InternalStart onTimeout _started false");
                                           _started = false;
                                           _waitingForCallback = false;
                                       }
                                   ));
                    // Blocks the calling thread until the start task reports success or timeout,
                    // pumping Windows Forms messages every 10 ms so UI-thread callers stay
                    // responsive. If neither callback fires, this loop never exits.
                    while (_waitingForCallback)
                    {
                        Thread.Sleep(10);
                        Application.DoEvents();
                    }
                }
                catch (Exception ex)
                {
                    // Only the message is logged. _started stays false, so the teardown below
                    // runs.
                    LogWriter.AddMessage(ex.Message);
                }

                // Any failure to open the host or factories, or a start timeout, leaves _started
                // false and tears everything down, so a later Start() begins from a clean state.
                if (!_started)
                    InternalStop();
            }

            /// <summary>
            /// Tears down in reverse order of creation: queue, duplex channel, request channel,
            /// host. Each part is closed when healthy and aborted when faulted or when closing
            /// throws, and then its field is cleared. The factories are left open for the next
            /// start.
            /// </summary>
            private void InternalStop()
            {
                LogWriter.AddMessage("SERVICE: InternalStop");
                if (_queue != null)
                    _queue.Dispose();
                if (_proxy != null)
                {
                    try
                    {
                        // Mono: closing a duplex channel hangs, so there it is aborted.
                        if (((System.ServiceModel.Channels.IChannel)_proxy).State != System.ServiceModel.CommunicationState.Faulted && Type.GetType("Mono.Runtime") == null)
                            ((System.ServiceModel.Channels.IChannel)_proxy).Close();
                        else
                            ((System.ServiceModel.Channels.IChannel)_proxy).Abort();
                    }
                    catch (System.ServiceModel.CommunicationException)
                    {
                        ((System.ServiceModel.Channels.IChannel)_proxy).Abort();
                    }
                    catch (TimeoutException)
                    {
                        ((System.ServiceModel.Channels.IChannel)_proxy).Abort();
                    }
                    catch (Exception e)
                    {
                        LogWriter.AddMessage("SERVICE: InternalStop proxy exception: " + e.Message);
                        ((System.ServiceModel.Channels.IChannel)_proxy).Abort();
                    }
                    _proxy = null;
                }
                if (_serviceProxy != null)
                {
                    try
                    {
                        if (((System.ServiceModel.Channels.IChannel)_serviceProxy).State != System.ServiceModel.CommunicationState.Faulted)
                            ((System.ServiceModel.Channels.IChannel)_serviceProxy).Close();
                        else
                            ((System.ServiceModel.Channels.IChannel)_serviceProxy).Abort();
                    }
                    catch (System.ServiceModel.CommunicationException)
                    {
                        ((System.ServiceModel.Channels.IChannel)_serviceProxy).Abort();
                    }
                    catch (TimeoutException)
                    {
                        ((System.ServiceModel.Channels.IChannel)_serviceProxy).Abort();
                    }
                    catch (Exception e)
                    {
                        LogWriter.AddMessage("SERVICE: InternalStop serviceProxy exception: " + e.Message);
                        ((System.ServiceModel.Channels.IChannel)_serviceProxy).Abort();
                    }
                    _serviceProxy = null;
                }
                if (_host != null)
                {
                    try
                    {
                        if (_host.State != System.ServiceModel.CommunicationState.Faulted)
                            _host.Close();
                        else
                            _host.Abort();
                    }
                    catch (System.ServiceModel.CommunicationException)
                    {
                        _host.Abort();
                    }
                    catch (TimeoutException)
                    {
                        _host.Abort();
                    }
                    catch (Exception e)
                    {
                        LogWriter.AddMessage("SERVICE: InternalStop host exception: " + e.Message);
                        _host.Abort();
                    }
                    _host = null;
                }

                _started = false;
            }

            /// <summary>
            /// Closes both channel factories in the same way InternalStop closes channels. Dispose
            /// calls it after Stop, so none of their channels is still in use by this service.
            /// </summary>
            private void CleanupFactories()
            {
                if (_proxyFactory != null)
                {
                    try
                    {
                        if (_proxyFactory.State != System.ServiceModel.CommunicationState.Faulted)
                            _proxyFactory.Close();
                        else
                            _proxyFactory.Abort();
                    }
                    catch (System.ServiceModel.CommunicationException)
                    {
                        _proxyFactory.Abort();
                    }
                    catch (TimeoutException)
                    {
                        _proxyFactory.Abort();
                    }
                    catch (Exception e)
                    {
                        LogWriter.AddMessage("SERVICE: InternalStop proxy exception: " + e.Message);
                        _proxyFactory.Abort();
                    }
                    _proxyFactory = null;
                }
                if (_serviceProxyFactory != null)
                {
                    try
                    {
                        if (_serviceProxyFactory.State != System.ServiceModel.CommunicationState.Faulted)
                            _serviceProxyFactory.Close();
                        else
                            _serviceProxyFactory.Abort();
                    }
                    catch (System.ServiceModel.CommunicationException)
                    {
                        _serviceProxyFactory.Abort();
                    }
                    catch (TimeoutException)
                    {
                        _serviceProxyFactory.Abort();
                    }
                    catch (Exception e)
                    {
                        LogWriter.AddMessage("SERVICE: InternalStop serviceProxyFactory exception: " + e.Message);
                        _serviceProxyFactory.Abort();
                    }
                    _serviceProxyFactory = null;
                }
            }

            /// <summary>
            /// Start and Stop check _started under the static lock, so repeated calls do nothing
            /// and a start cannot overlap a stop.
            /// </summary>
            public void Start()
            {
                lock (_startedLock)
                    if (!_started)
                        InternalStart();
            }

            public void Stop()
            {
                lock (_startedLock)
                    if (_started)
                        InternalStop();
            }

            /// <summary>
            /// Read without the lock, so callers see the last value written by the start callbacks
            /// or by InternalStop.
            /// </summary>
            public bool Started
            {
                get { return _started; }
            }

            #endregion //Activity

            #region Communication

            #region Connect
            /// <summary>
            /// Connects only when the BaseStation bit is set in Available, using the serial number
            /// from the latest finder message.
            /// </summary>
            public void Connect()
            {
                if ((_manager.Available & DeviceType.BaseStation) == DeviceType.BaseStation)
                {
                    Connect(DeviceType.BaseStation);
                }
            }

            public void FindBaseStations()
            {
                if (_started)
                    _queue.Enqueue(new Task(null, TaskType.FindBaseStations, null));
            }
            /// <summary>
            /// Needs a non-null latest finder message. Convert.ToUInt64 throws FormatException when
            /// its serial number is not a decimal number.
            /// </summary>
            public void Connect(DeviceType device)
            {
                Connect(device, Convert.ToUInt64(HardwareManager._latestFinderMessage.BS_serialnumber));
            }
            
            /// <summary>
            /// Uses the configured base-station address, a fixed broadcast address and BS mode.
            /// </summary>
            public void Connect(DeviceType device, ulong serialNumber)
            {
                Connect(device, BaseStationAddress, "192.168.42.255", serialNumber, Team2.Communication.Interface.Team2Mode.BS);
            }
            public void Connect(DeviceType device, string ipBaseStation, string ipBroadcast, ulong serialNumber, Team2.Communication.Interface.Team2Mode mode)
            {
                LogWriter.AddMessage(String.Format("SERVICE: Connect \n DeviceType {0} \n SN {1} \n Team2Mode {2}",
                    device.ToString(), serialNumber.ToString(), mode.ToString()));
                // Start is called outside the lock, and _started is checked again inside it, since
                // the start can fail and leave the service stopped.
                if (!_started)
                    Start();
                lock (_startedLock)
                    if (_started)
                    {
                        LogWriter.AddMessage("SERVICE: Connect: _started true");
                        // The endpoint is converted to the same numeric form as _manager.Address
                        // so the two can be compared. Example with non-zero values: when connected
                        // at address 5 with serial 9, a call for address 5 and serial 9 returns
                        // early. A call for address 7 disconnects first and then starts a new
                        // client. A call for address 5 and serial 8 starts a new client without
                        // disconnecting.
                        ulong address = Team2.Communication.AddressConverter.To_ulong(ipBaseStation);
                        // Connecting to a different endpoint while a device is connected first
                        // disconnects the current one. An address or serial number of 0 means
                        // "unknown" and is treated as matching anything in the early-return branch
                        // below.
                        if ((_manager.Connected != DeviceType.None) && ((_manager.Address == 0) || ((_manager.Address > 0) && (_manager.Address != address))))
                        {
                            LogWriter.AddMessage("SERVICE: Connect: _manager.Connected=" + _manager.Connected.ToString() + " vs DeviceType.None, _manager.Address="
                                     + _manager.Address + " vs " + address + ", _manager.sn=" + _manager.Serial_number + " vs " + serialNumber + " \nDisconnect current!");
                            Disconnect();
                        }
                        else if ((_manager.Connected != DeviceType.None) && ((_manager.Address == 0) || ((_manager.Address > 0) && (_manager.Address == address))) &&
                            ((_manager.Serial_number == 0) || ((_manager.Serial_number > 0) && (_manager.Serial_number == serialNumber))))
                        {
                            LogWriter.AddMessage("SERVICE: Connect: already _manager.Connected=" + _manager.Connected.ToString() + ", _manager.Address=" + _manager.Address
                                             + ", _manager.sn=" + _manager.Serial_number);
                            return;
                        }
                        lock (_deviceLock)
                        {
                            EventHandler<EventArgs> callback = null;

                            // Local flag captured by the nested callbacks; each completion path of
                            // the task chain must set it false or this Connect call never returns.
                            bool _waitingForCallback = false;

                            // Only BaseStation is handled. Any other device type leaves the switch
                            // at once, and Connect returns without waiting.
                            switch (device)
                            {
                                case DeviceType.BaseStation:
                                    LogWriter.AddMessage("SERVICE: Connect: Enqueue TaskType.ServiceDoStartBaseStationClient");
                                    _waitingForCallback = true;
                                    // The first Task argument is the completion callback; the same
                                    // delegate is also stored in the local callback.
                                    _queue.Enqueue(
                                                    new Task(
                                                                callback = delegate(object sender1, EventArgs e1)
                                                                {
                                                                    LogWriter.AddMessage("SERVICE: Connect: callback _manager.Connected: " +
                                                                    _manager.Connected.ToString());
                                                                    // When the start reply has set Connected to
                                                                    // BaseStation, a connection check with a 2000 ms
                                                                    // limit follows. Otherwise the flag is cleared at
                                                                    // once and no check is queued.
                                                                    if (_manager.Connected == DeviceType.BaseStation)
                                                                        _queue.Enqueue(
                                                                            new Task
                                                                            (
                                                                                null,
                                                                                TaskType.ServiceIsBaseStationConnected,
                                                                                new object[] { (ulong)0 },
                                                                                TaskType.ServiceIsBaseStationConnectedCallback,
                                                                                null,
                                                                                2000,
                                                                                delegate(object sender2, EventArgs e2)
                                                                                {
                                                                                    LogWriter.AddMessage(String.Format("SERVICE: Connect: delegate onSuccess"));
                                                                                    // On a confirmed connection, online-data receiving
                                                                                    // is requested before the wait ends.
                                                                                    _queue.Enqueue(new Task(null, TaskType.BaseStationDoReceivingOnlineData, null));
                                                                                    _waitingForCallback = false;
                                                                                },
                                                                                delegate(object sender2, EventArgs e2)
                                                                                {
                                                                                    LogWriter.AddMessage(String.Format("SERVICE: Connect: delegate onTimeout"));
                                                                                    _waitingForCallback = false;
                                                                                }
                                                                             )
                                                                        );
                                                                    else
                                                                    {
                                                                        _waitingForCallback = false;
                                                                        return;
                                                                    }
                                                                },
                                                                TaskType.ServiceDoStartBaseStationClient,
                                                                new object[] { ipBaseStation, ipBroadcast, serialNumber, mode }
                                                              )
                                                  );
                                    // Waits for the start-client task and, when connected, for the
                                    // nested connection check (2000 ms timeout) to clear the flag.
                                    // A non-base-station result clears it in the outer callback
                                    // instead.
                                    while (_waitingForCallback)
                                    {
                                        Thread.Sleep(10);
                                        Application.DoEvents();
                                    }
                                    break;
                            }
                        }
                    }
            }
            #endregion //Connect

            #region Disconnect

            public void Disconnect()
            {
                Disconnect(null);
            }
            public void Disconnect(EventHandler<EventArgs> callback)
            {
                string messageLog = "SERVICE: Disconnect; callback";
                if (callback == null)
                    messageLog += "==null";
                else
                    messageLog += "!=null";
                LogWriter.AddMessage(messageLog);
                lock (_deviceLock)
                {
                    // Only a base-station connection queues a stop task, and only that task
                    // carries the callback. With no device connected the callback is never called,
                    // so DisconnectService waits its full timeout.
                    switch (_manager.Connected)
                    {
                        case DeviceType.BaseStation:
                            LogWriter.AddMessage("Disconnect: Enqueue TaskType.ServiceDoStopBaseStationClient");
                            _queue.Enqueue(new Task(callback, TaskType.ServiceDoStopBaseStationClient, null));
                            break;
                    }

                    // Pushing a null status through DeviceUpdateStatus clears Status and Settings
                    // on every transmitter before the connections snapshot is reset.
                    _manager.DeviceUpdateStatus(this, new DeviceStatusEventArgs(_manager.ConnectedDevice, new BaseStationStatusEventArgs(null)));

                    // Also clears Connected on the collection and forces a new connections
                    // snapshot.
                    _manager.ConnectionsReset();

                    // Set last, after the stop task is queued, so Connected still reports the base
                    // station while Disconnect chooses which stop task to queue.
                    _manager.Connected = DeviceType.None;
                }
            }
            #endregion //Disconnect

            /// <summary>
            /// Stored in application settings; the setter refuses changes while the service is
            /// started.
            /// </summary>
            public string BaseStationAddress
            {
                get
                {
                    return Common.AppSettings.BaseStationAddress;
                }
                set
                {
                    if (!Started)
                        Common.AppSettings.BaseStationAddress = value;
                    else
                        throw new Exception("Can't change BaseStation address while service started");
                }
            }
            /// <summary>
            /// Endpoint for both channel factories. It is read when a factory is created, and
            /// factories are rebuilt only when missing or faulted, so a change reaches only
            /// factories built after it.
            /// </summary>
            public string InnerServiceAddress
            {
                get
                {
                    return Common.AppSettings.InnerServiceAddress;
                }
                set
                {
                    if (!Started)
                        Common.AppSettings.InnerServiceAddress = value;
                    else
                        throw new Exception("Can't change Service address while service started");
                }
            }
            #endregion //Communication
        }
        #endregion //Service
        #endregion //Service

        #region Connection

        #region Variables

        /// <summary>
        /// Bit set of devices that are currently reachable. The communication-state and connection
        /// handlers set or clear only the BaseStation bit.
        /// </summary>
        private DeviceType _available = new DeviceType();
        /// <summary>
        /// The device with an open client. _OnBaseStationStartClient sets it, and InternalStart and
        /// Disconnect reset it to None.
        /// </summary>
        private DeviceType _connected = new DeviceType();
        /// <summary>
        /// Numeric endpoint and serial number of the connected client. Both are set from the
        /// start-client reply, and Service.Connect compares them to decide whether to reconnect.
        /// </summary>
        private ulong _address;
        private ulong _serial_number;

        #endregion //Variables

        #region Atributs

        #region Connect

        public DeviceType Available
        {
            get { return _available; }
            set { _available = value; }
        }
        public DeviceType Connected
        {
            get { return _connected; }
            set { _connected = value; }
        }
        public ulong Address
        {
            get { return _address; }
            set { _address = value; }
        }
        public ulong Serial_number
        {
            get { return _serial_number; }
            set { _serial_number = value; }
        }
        #endregion //Connect

        /// <summary>
        /// Only a base station can be reported; every other Connected value gives null.
        /// </summary>
        public IDevice ConnectedDevice
        {
            get
            {
                switch (Connected)
                {
                    case DeviceType.BaseStation:
                        return BaseStations.Connected;
                }
                return null;
            }
        }

        #endregion //Attributes

        #endregion

        #region Transmitter

        private event EventHandler<TransmitterOnlineHeaderEventArgs> _OnlineHeaderReceived;
        /// <summary>
        /// Raised synchronously on the calling thread by _OnTransmitterOnlineHeader, after the
        /// header is stored on the transmitter.
        /// </summary>
        public event EventHandler<TransmitterOnlineHeaderEventArgs> OnlineHeaderReceived
        {
            add
            {
                EventHandler<TransmitterOnlineHeaderEventArgs> interlocked;
                EventHandler<TransmitterOnlineHeaderEventArgs> handler = this._OnlineHeaderReceived;
                do
                {
                    interlocked = handler;
                    EventHandler<TransmitterOnlineHeaderEventArgs> handler3 = (EventHandler<TransmitterOnlineHeaderEventArgs>)Delegate.Combine(interlocked, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler<TransmitterOnlineHeaderEventArgs>>(ref this._OnlineHeaderReceived, handler3, interlocked);
                }
                while (handler != interlocked);
            }
            remove
            {
                EventHandler<TransmitterOnlineHeaderEventArgs> interlocked;
                EventHandler<TransmitterOnlineHeaderEventArgs> handler = this._OnlineHeaderReceived;
                do
                {
                    interlocked = handler;
                    EventHandler<TransmitterOnlineHeaderEventArgs> handler3 = (EventHandler<TransmitterOnlineHeaderEventArgs>)Delegate.Remove(interlocked, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler<TransmitterOnlineHeaderEventArgs>>(ref this._OnlineHeaderReceived, handler3, interlocked);
                }
                while (handler != interlocked);
            }
        }

        #region Method

        #region Flash

        private void SetTeamListSynchronizedTrue(ITransmitter transmitter)
        {
            // Only registered transmitters with a non-zero address are changed. The master's
            // aggregate flag becomes true only when every registered transmitter is in sync.
            if ((transmitter.Address > 0) && (transmitter.IsRegistered) && (!transmitter.TeamListSynchronized))
            {
                lock (Transmitters.SyncRoot)
                {
                    using (IInternalDatastoreSession session = DatabaseManager.Instance.CreateDatastoreSession())
                    {
                        transmitter.TeamListSynchronized = true;
                        session.Save(transmitter);
                        session.Commit();
                    }

                    // Example: three registered transmitters, two of them already in sync. Marking
                    // the third leaves the loop with none out of sync, so the master's flag is
                    // saved as true.
                    IBaseStation baseStation = BaseStations.MasterBaseStation;
                    if ((baseStation != null) && (!baseStation.TXTeamListsSynchronized))
                    {
                        bool teamListsSynchronized = true;
                        foreach (ITransmitter txTransmitter in Transmitters)
                            if (txTransmitter.IsRegistered && (!txTransmitter.TeamListSynchronized))
                            {
                                teamListsSynchronized = false;
                                break;
                            }
                        if (teamListsSynchronized)
                        {
                            using (IInternalDatastoreSession session = DatabaseManager.Instance.CreateDatastoreSession())
                            {
                                baseStation.TXTeamListsSynchronized = true;
                                session.Save(baseStation);
                                session.Commit();
                            }
                        }
                    }
                }
                // Forced, and run outside the transmitter lock, so the snapshot shows the new
                // flag.
                ConnectionsUpdate(true);
            }
        }

        /// <summary>
        /// Clears the flag on one registered transmitter and saves it; the master's aggregate flag
        /// is left as it is.
        /// </summary>
        private void SetTeamListSynchronizedFalse(ITransmitter transmitter)
        {
            if ((transmitter.Address > 0) && (transmitter.IsRegistered) && (transmitter.TeamListSynchronized))
            {
                using (IInternalDatastoreSession session = DatabaseManager.Instance.CreateDatastoreSession())
                {
                    transmitter.TeamListSynchronized = false;
                    session.Save(transmitter);
                    session.Commit();
                }
                ConnectionsUpdate(true);
            }
        }

        /// <summary>
        /// Clears the flag on every registered transmitter with a non-zero address, saving each in
        /// its own session. It always forces a connections update, even if no transmitter changed.
        /// </summary>
        private void SetTeamListSynchronizedFalse()
        {
            lock (Transmitters.SyncRoot)
                foreach (ITransmitter transmitter in Transmitters)
                {
                    if ((transmitter.Address > 0) && (transmitter.IsRegistered) && (transmitter.TeamListSynchronized))
                    {
                        using (IInternalDatastoreSession session = DatabaseManager.Instance.CreateDatastoreSession())
                        {
                            transmitter.TeamListSynchronized = false;
                            session.Save(transmitter);
                            session.Commit();
                        }
                    }
                }
            ConnectionsUpdate(true);
        }

        #endregion //Flash

        #region Transmitters

        public ITransmitterCollection Transmitters
        {
            get
            {
                return _transmitters;
            }
        }
        /// <summary>
        /// The read-only interface gets the same collection object, cast to its read-only view.
        /// </summary>
        ITransmitterReadOnlyCollection IHardwareManagerReadOnlyTransmitters.Transmitters
        {
            get
            {
                return _transmitters as ITransmitterReadOnlyCollection;
            }
        }

        /// <summary>
        /// Returns the existing entry or creates one with friendly name -1. All of this runs under
        /// the collection lock, so two callers cannot add the same address twice.
        /// </summary>
        private ITransmitter TransmitterAdd(ulong address)
        {
            lock (Transmitters.SyncRoot)
            {
                if (Transmitters[address] != null)
                    return Transmitters[address];
                return Transmitters.AddTransmitter(address, -1);
            }
        }

        /// <summary>
        /// Resolves an address in this order: live entry, stored entry, new entry. Example: an
        /// address present only in the stored collection, and not deleted, is added to the live
        /// collection and that object is returned.
        /// </summary>
        private ITransmitter TransmitterGet(ulong address)
        {
            lock (Transmitters.SyncRoot)
            {
                ITransmitter transmitter = Transmitters[address];
                // A transmitter marked Deleted is evicted from both the live and stored
                // collections and reported as absent (null), not revived.
                if ((transmitter != null) && (transmitter.State == StoredEntityState.Deleted))
                {
                    Transmitters.Remove(transmitter);
                    ITransmitter databaseTransmitter = _databaseTransmitters[address];
                    if (databaseTransmitter != null)
                        _databaseTransmitters.Remove(databaseTransmitter);
                    return null;
                }
                if ((transmitter != null) && (transmitter.State != StoredEntityState.Deleted))
                    return Transmitters[address];

                // A stored entry marked Deleted is dropped, and the address falls through to a new
                // live entry with friendly name -1.
                ITransmitter storedTransmitter = _databaseTransmitters[address];
                if ((storedTransmitter != null) && (storedTransmitter.State == StoredEntityState.Deleted))
                    _databaseTransmitters.Remove(storedTransmitter);
                if ((storedTransmitter != null) && (storedTransmitter.State != StoredEntityState.Deleted))
                {
                    if (Transmitters[address] != null)
                        return Transmitters[address];
                    return Transmitters.Add(storedTransmitter);
                }

                if (Transmitters[address] != null)
                    return Transmitters[address];
                // Unknown addresses are created on demand with friendly name -1, the marker the
                // class uses for an unregistered or activating transmitter.
                return Transmitters.AddTransmitter(address, -1);
            }
        }

        /// <summary>
        /// Looks only in the live collection and never creates an entry; null means the address is
        /// not live.
        /// </summary>
        private ITransmitter TransmitterGet(ITransmitterReadOnly transmitter)
        {
            lock (Transmitters.SyncRoot)
            {
                if (Transmitters[transmitter.Address] != null)
                    return Transmitters[transmitter.Address];
                return null;
            }
        }

        /// <summary>
        /// Timeout callback for a settings write. It disposes the timeout, then takes and clears
        /// the in-flight transmitter under its lock so the finished handler cannot act on the same
        /// one.
        /// </summary>
        private void TransmitterApplyingTxSettingsInterrupt(object sender, EventArgs e)
        {
            if (_transmittersApplyingTxSettingsTimeout != null)
                _transmittersApplyingTxSettingsTimeout.Dispose();

            ITransmitter transmitter = null;
            if (_applyingTxSettingsTransmitter != null)
            {
                lock (_applyingTxSettingsTransmitterSyncRoot)
                {
                    transmitter = _applyingTxSettingsTransmitter;
                    _applyingTxSettingsTransmitter = null;
                }
                if (transmitter != null)
                    lock (transmitter.SyncRoot)
                    {
                        if (transmitter.ApplyingTxSettings)
                        {
                            transmitter.ApplyingTxSettings = false;
                        }
                    }
            }
        }
        /// <summary>
        /// Takes the same steps as the interrupt handler, and runs when a write is seen to be done
        /// or must be cancelled. Whichever of the two runs first clears ApplyingTxSettings.
        /// </summary>
        private void TransmitterApplyingTxSettingsFinished(object sender, EventArgs e)
        {
            if (_transmittersApplyingTxSettingsTimeout != null)
                _transmittersApplyingTxSettingsTimeout.Dispose();

            ITransmitter transmitter = null;
            if (_applyingTxSettingsTransmitter != null)
            {
                lock (_applyingTxSettingsTransmitterSyncRoot)
                {
                    transmitter = _applyingTxSettingsTransmitter;
                    _applyingTxSettingsTransmitter = null;
                }
                if (transmitter != null)
                    lock (transmitter.SyncRoot)
                    {
                        if (transmitter.ApplyingTxSettings)
                        {
                            transmitter.ApplyingTxSettings = false;
                        }
                    }
            }
        }

        /// <summary>
        /// Writes the stored settings and the current time to a transmitter in the charger. The
        /// transmitter must be live, have a non-zero address, not be deleted, be named, be
        /// registered or activating, and have a status. If a write is already pending, the call
        /// cancels that pending mark instead of writing, so the next call writes again.
        /// </summary>
        private void TransmitterApplySettings(ITransmitterReadOnly transmitter_)
        {
            ITransmitter transmitter = TransmitterGet(transmitter_);
            if (transmitter != null)
            {
                lock (transmitter.SyncRoot)
                {
                    if ((transmitter.Address > 0) && (transmitter.State != StoredEntityState.Deleted) && (transmitter.FriendlyName != -1) && 
                        (transmitter.IsRegistered || transmitter.IsInActivationProcess) && (transmitter.Status != null) && (transmitter.Status.inCharger)
                        )
                    {
                        if (!transmitter.ApplyingTxSettings)
                        {
                            // The current time is sent with the settings. This is what resets the
                            // device clock that the one-minute rule in the status and settings
                            // handlers checks.
                            transmitter.DateTime = DateTime.Now;

                            // An activating transmitter is not saved here;
                            // TransmitterUpdateTeamlist saves it once its team list matches.
                            if (!transmitter.IsInActivationProcess)
                                using (IInternalDatastoreSession session = DatabaseManager.Instance.CreateDatastoreSession())
                                {
                                    session.Save(transmitter);
                                    session.Commit();
                                }

                            // Set before queuing, so a second call while the write is pending
                            // takes the else branch.
                            transmitter.ApplyingTxSettings = true;

                            Queue.Enqueue
                                (
                                    new Task
                                        (
                                            null,
                                            TaskType.TransmitterWriteSettings,
                                            new object[]
                                            {
                                                transmitter.Address,
                                                255,
                                                transmitter.FriendlyName,
                                                transmitter.DateTime,
                                                transmitter.UserId,
                                                transmitter.CircularMemory,
                                                transmitter.SamplingRate,
                                                transmitter.Online
                                            },
                                            TaskType.TransmitterWriteSettingsCallback,
                                            null,
                                            null,
                                            new Task(null, TaskType.TransmitterGetSettings, new object[] { transmitter.Address }),
                                            Queue.FailedHandler
                                        )
                                );
                            // A write that never completes frees the ApplyingTxSettings flag after
                            // 60 s, so settings can be applied again.
                            _transmittersApplyingTxSettingsTimeout = new Timeout(60000, new EventHandler<EventArgs>(TransmitterApplyingTxSettingsInterrupt));
                        }
                        else
                        {
                            TransmitterApplyingTxSettingsFinished(this, EventArgs.Empty);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies a new status into the transmitter and its derived fields. For registered
        /// transmitters it then queues team-list reads and settings writes as needed.
        /// TransmitterGet creates an entry for an unknown address, so every status report ends up
        /// with a live transmitter. Exceptions inside are logged and swallowed.
        /// </summary>
        private void TransmitterUpdateStatus(object sender, TransmitterStatusEventArgs e)
        {
            ITransmitter transmitter = TransmitterGet(e.Address);
            if (transmitter != null)
            {
                bool isMemoryFull = false;
                bool isChargerStateChanged = false;

                lock (transmitter.SyncRoot)
                {
                    try
                    {
                        if (!Common.Equals(transmitter.Status, e.Status))
                        {
                            transmitter.Status = e.Status;
                            // Entering the charger drops the cached online header.
                            if (transmitter.Status.inCharger)
                                transmitter.OnlineHeader = null;
                            // memoryFlags is cast straight to MemoryStatus, so the enum's values
                            // and order must match the device's flags for the Full comparison
                            // below to hold.
                            transmitter.MemoryStatus = (MemoryStatus)e.Status.memoryFlags;
                            transmitter.IsBatteryCritical = e.Status.criticalBattery;
                            transmitter.IsBatteryLow = e.Status.lowBattery;
                            // Any non-zero noPulse counts as no pulse.
                            transmitter.IsNoPulse = e.Status.noPulse == 0 ? false : true;
                            // Compared before IsInCharger is overwritten, so the flag shows
                            // whether this status is a charger transition.
                            isChargerStateChanged = (transmitter.IsInCharger != e.Status.inCharger);
                            transmitter.IsInCharger = e.Status.inCharger;
                            transmitter.BatteryLeftPercent = e.Status.batteryLeftPercent;
                            RuntimeInformationUpdate(true);

                            // A memory status at or above Full raises the low-memory event once
                            // the lock work is done.
                            if (transmitter.MemoryStatus >= MemoryStatus.Full)
                                isMemoryFull = true;
                        }

                        if (transmitter.IsRegistered)
                        {
                            // Every status from a registered transmitter in the charger queues a
                            // team-list read, whether or not the status changed.
                            if (e.Status.inCharger)
                            {
                                Queue.Enqueue(new Task(null, TaskType.TransmitterGetTeamList, new object[] { transmitter.Address }, TaskType.TransmitterGetTeamListCallback, null, null));
                            }

                            // Settings are re-applied on a charger transition, when no settings
                            // are known, or when the transmitter clock differs from now by more
                            // than one minute.
                            if (isChargerStateChanged || (transmitter.Settings == null) || ((transmitter.ApplyingTxSettings == false) &&
                                (Math.Abs(DateTime.Now.Subtract(transmitter.Settings.datetime).TotalMinutes) > 1)))
                            {
                                if (transmitter.IsInCharger)
                                {
                                    TransmitterApplySettings(transmitter as ITransmitterReadOnly);
                                }
                            }
                        }

                        // A transmitter that is still unnamed forces a snapshot update, so it
                        // appears in the unregistered lists.
                        if (transmitter.FriendlyName == -1)
                            ConnectionsUpdate(true);

                        // Raised inside the transmitter lock, with the transmitter as sender.
                        if (isMemoryFull)
                            MMU.Instance.Events_OnTransmitterLowMemory.Invoke(transmitter, null);

                    }
                    catch (Exception ex)
                    {
                        Logger.HandleException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Status callback. State is updated first, then the snapshots, and then subscribers are
        /// called synchronously on this thread; the search's file-delete handler is one such
        /// subscriber.
        /// </summary>
        public void _OnTransmitterStatus(object sender, TransmitterStatusEventArgs e)
        {
            TransmitterUpdateStatus(sender, e);
            RuntimeInformationUpdate();
            if (_onTransmitterStatus != null)
                _onTransmitterStatus(sender, e);
        }

        /// <summary>
        /// Stores new settings and decides what they mean. A registered or listed transmitter may
        /// clear its reset mark, be re-synced, or end a pending write. An unknown transmitter seen
        /// during a search is named, shown an indication, and reported as a candidate. Only
        /// non-zero addresses are handled, and exceptions are logged.
        /// </summary>
        private void TransmitterUpdateSettings(object sender, TransmitterSettingsEventArgs e)
        {
            ITransmitter transmitter = TransmitterGet(e.Address);
            if (transmitter != null)
            {
                lock (transmitter.SyncRoot)
                {
                    try
                    {
                        if (transmitter.Address > 0)
                        {
                            // The same one-minute rule applies: settings whose timestamp is off
                            // by more than a minute are treated as changed even if every field
                            // matches.
                            if ((!Common.Equals(transmitter.Settings, e.Settings))
                                || (Math.Abs(DateTime.Now.Subtract(e.Settings.datetime).TotalMinutes) > 1)
                                )
                            {
                                transmitter.Settings = e.Settings;
                                // A transmitter counts as known when it is registered and not
                                // deleted, or when the connected station's team list includes its
                                // address.
                                if ((transmitter.IsRegistered && (transmitter.State != StoredEntityState.Deleted)) || ((BaseStations.Connected != null) && (BaseStations.Connected.IsTransmitterInList(e.Address))))
                                {
                                    // Example: an unregistered transmitter that is in the
                                    // station's list clears IsReset and is saved. So does a reset
                                    // one whose circular memory, sampling rate and online flag all
                                    // match the device.
                                    if ((!transmitter.IsRegistered) ||
                                        ((transmitter.IsReset) &&
                                        (transmitter.CircularMemory == transmitter.Settings.circularMemory) &&
                                        (transmitter.SamplingRate == transmitter.Settings.samplingRate) &&
                                        (transmitter.Online == transmitter.Settings.online)))
                                    {
                                        using (IInternalDatastoreSession session = DatabaseManager.Instance.CreateDatastoreSession())
                                        {
                                            transmitter.IsReset = false;
                                            session.Save(transmitter);
                                            session.Commit();
                                        }
                                        ConnectionsUpdate(true);
                                    }
                                    else if (transmitter.FriendlyName == -1)
                                    {
                                        ConnectionsUpdate(true);
                                    }
                                    else
                                    {
                                        // A registered transmitter in the charger whose clock is
                                        // off by more than a minute gets its settings written
                                        // again. Otherwise, a pending write is marked finished.
                                        if (transmitter.IsRegistered && (transmitter.ApplyingTxSettings == false) &&
                                            (Math.Abs(DateTime.Now.Subtract(e.Settings.datetime).TotalMinutes) > 1) && (transmitter.Status != null) && (transmitter.Status.inCharger))
                                        {
                                            TransmitterApplySettings(transmitter as ITransmitterReadOnly);
                                        }
                                        else if (transmitter.ApplyingTxSettings == true)
                                        {
                                            TransmitterApplyingTxSettingsFinished(this, EventArgs.Empty);
                                        }
                                    }
                                }
                                else
                                {
                                    // With parameters None, as the public search passes them, the
                                    // package test is true for every transmitter, so any
                                    // non-deleted transmitter with settings is named here.
                                    if ((CurrentActivity == Activity.Searching) && (e.Settings != null) && (transmitter.State != StoredEntityState.Deleted) &&
                                        (((_transmittersSearchParameters & SearchParameters.OnlyPackageTransmitters) != SearchParameters.OnlyPackageTransmitters)
                                          || (transmitter.Settings.friendlyname <= 0)))
                                    {
                                        Transmitters.GenerateFriendlyName(transmitter);
                                        if ((_transmittersSearchParameters & SearchParameters.AutoActivation) != SearchParameters.AutoActivation)
                                        {
                                            // Without auto-activation, a newly found transmitter
                                            // is told to show indication 1, and the search timeout
                                            // is extended.
                                            transmitter.Indication_type = 1;
                                            Queue.Enqueue(new Task(null, TaskType.TransmitterSetIndication, new object[] { transmitter.Address, 1 }));
                                        }
                                        switch (Connected)
                                        {
                                            case DeviceType.BaseStation:
                                                if (_transmittersSearchTimeout != null)
                                                    _transmittersSearchTimeout.Continue();
                                                List<ulong> tempAddressList = new List<ulong>();
                                                if (_transmittersSearchIntermediateResults != null)
                                                {
                                                    lock (Transmitters.SyncRoot)
                                                        foreach (ITransmitter transmitterTemp in Transmitters)
                                                        {
                                                            // Candidates are unregistered transmitters that have
                                                            // settings and a status, are named, and are not
                                                            // being activated.
                                                            if ((!transmitterTemp.IsRegistered) && (transmitterTemp.Settings != null) && (transmitterTemp.Status != null) &&
                                                                (transmitterTemp.FriendlyName != -1) && !transmitterTemp.IsInActivationProcess)
                                                                tempAddressList.Add(transmitterTemp.Address);
                                                        }
                                                    // 84 is the ceiling on registered plus newly found
                                                    // transmitters. Passing it ends the search instead
                                                    // of reporting more intermediate results.
                                                    if ((Transmitters as ITransmitterReadOnlyCollection).Count + tempAddressList.Count > 84)
                                                    {
                                                        // Example: 80 transmitters in the collection and 5
                                                        // candidates make 85, which exceeds 84, so the
                                                        // search ends with its final result instead.
                                                        TransmittersSearchInterrupt();
                                                        break;
                                                    }
                                                    else
                                                        _transmittersSearchIntermediateResults.BeginInvoke(this, new TransmittersAddressesEventArgs(tempAddressList.ToArray()), null, null);
                                                }
                                                break;
                                        }
                                    }
                                    else if (transmitter.IsRegistered)
                                    {
                                        using (IInternalDatastoreSession session = DatabaseManager.Instance.CreateDatastoreSession())
                                        {
                                            session.Save(transmitter);
                                            session.Commit();
                                        }
                                    }

                                    if (transmitter.FriendlyName == -1)
                                    {
                                        ConnectionsUpdate(true);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.HandleException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// An unknown address is given a new live entry by TransmitterGet before the overload below
        /// runs.
        /// </summary>
        public void TransmitterRemove(ulong transmitterAddress)
        {
            ITransmitterReadOnly transmitter_ = TransmitterGet(transmitterAddress) as ITransmitterReadOnly;
            if (transmitter_ != null)
                TransmitterRemove(transmitter_);
        }
        /// <summary>
        /// Service method
        /// </summary>
        /// <param name="transmitter_"></param>
        public void TransmitterRemove(ITransmitterReadOnly transmitter_)
        {
            // Deletes a registered transmitter from storage, resets it, and rebuilds the
            // base-station team list without it. When a base station is connected, that list is
            // then sent with first argument 0.
            ITransmitter transmitter = TransmitterGet(transmitter_);
            if (transmitter != null)
            {
                lock (transmitter.SyncRoot)
                {
                    try
                    {
                        if (transmitter.IsRegistered && (((Transmitter)transmitter).State != StoredEntityState.Deleted))
                        {
                            // Captured before Reset, because Reset clears the state this test
                            // reads. An address of 0 means no online-data command is sent
                            // afterwards.
                            ulong up_addr = (ulong)(((Transmitter)transmitter).Status != null && (((Transmitter)transmitter).Status.inCharger) ? transmitter.Address : 0);
                            using (IInternalDatastoreSession session = DatabaseManager.Instance.CreateDatastoreSession())
                            {
                                session.Delete(transmitter);

                                // Reset happens inside the session, after Delete and before the
                                // team list is regenerated, so the removed transmitter is left out
                                // of the regenerated list.
                                ((Transmitter)transmitter).Reset();

                                // The team list goes to the connected station when there is one,
                                // otherwise to the first stored station. The whole collection is
                                // then saved in the same session.
                                if (BaseStations.Connected != null)
                                    BaseStations.Connected.TeamList = Transmitters.GenerateTeamlistForBaseStation();
                                else if (BaseStations.Count > 0)
                                    BaseStations[0].TeamList = Transmitters.GenerateTeamlistForBaseStation();
                                session.Save(BaseStations);
                                session.Commit();
                            }
                            if (up_addr != 0)
                                Queue.Enqueue(new Task(null, TaskType.TransmitterOnlineData, new object[] { up_addr, 3, (ulong)0 }, TaskType.TransmitterOnlineDataCallback, null, null));
                            // Sending with flag 0 goes together with setting TeamListOpened to 0.
                            if (ConnectedDevice != null && (ConnectedDevice.Type & DeviceType.BaseStation) == DeviceType.BaseStation)
                            {
                                LogWriter.AddMessage("TransmitterRemove > BaseStationSetTeamList: Connected.TeamList.Length=" + BaseStations.Connected.TeamList.Length);
                                Queue.Enqueue(
                                                new Task
                                                    (
                                                        null,
                                                        TaskType.BaseStationSetTeamList,
                                                        new object[] { 0, BaseStations.Connected.TeamList },
                                                        TaskType.BaseStationOkCallback,
                                                        null,
                                                        null
                                                    )
                                                );
                                if (BaseStations.Connected != null)
                                    BaseStations.Connected.TeamListOpened = 0;
                            }
                            // Forced, so both snapshot events report the removal.
                            RuntimeInformationUpdate(true);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.HandleException(ex);
                    }
                }
            }
        }
        /// <summary>
        /// Service method
        /// </summary>
        public void TransmittersRemoveAll()
        {
            // Walks the indexes from last to first under the collection lock. TransmitterRemove
            // deletes only registered, non-deleted entries.
            lock (Transmitters.SyncRoot)
                for (int i = Transmitters.Count - 1; i >= 0; --i)
                    TransmitterRemove(Transmitters[i] as ITransmitterReadOnly);
        }

        public void TransmittersRequestTeamlists()
        {
            Queue.Enqueue(new Task(null, TaskType.BackgroundTransmittersRequestTeamlists, null));
        }

        public void TransmittersRequestInfo()
        {
            Queue.Enqueue(new Task(null, TaskType.BackgroundTransmittersRequestInfo, null));
        }

        /// <summary>
        /// The base-station status request is queued first, so the background status pass that
        /// carries the callback runs after it.
        /// </summary>
        public void TransmittersRequestStatuses(EventHandler<EventArgs> callback)
        {
            Queue.Enqueue(new Task(null, TaskType.BaseStationGetStatus, null, TaskType.BaseStationGetStatusCallback, null, null));
            Queue.Enqueue(new Task(null, TaskType.BackgroundTransmittersRequestStatuses, new object[] { callback }));
        }

        public void TransmittersGetStatus(ulong txAddress)
        {
            Queue.Enqueue(new Task(null, TaskType.TransmitterGetStatus, new object[] { txAddress }));
        }

        /// <summary>
        /// Compares the team list read from a transmitter in the charger, registered or activating,
        /// with the expected list built from base-station addresses. A mismatch marks the
        /// transmitter unsynchronized and queues entry writes. A match either completes a manual
        /// activation or marks the transmitter synchronized.
        /// </summary>
        private void TransmitterUpdateTeamlist(object sender, TransmitterTeamlistEventArgs e)
        {
            ITransmitter transmitter = TransmitterGet(e.Address);
            if (transmitter != null)
            {
                lock (transmitter.SyncRoot)
                {
                    try
                    {
                        if ((transmitter.Address > 0) && ((transmitter as StoredEntity).State != StoredEntityState.Deleted) &&
                            (transmitter.IsRegistered || transmitter.IsInActivationProcess) && (transmitter.Status != null))
                            if (transmitter.Status.inCharger)
                            {
                                Teamlist teamlist = new Teamlist(e.Teamlist);
                                Teamlist teamlist_ = GenerateTeamlistForTransmitter();
                                // The counter starts at the number of entries read;
                                // CheckTransmitterTeamlistUpdate raises it for each acknowledged
                                // write.
                                transmitter.TeamListUpdatedCount = teamlist.Count;
                                if (!teamlist.Equals(teamlist_))
                                {
                                    // set update required
                                    SetTeamListSynchronizedFalse(transmitter);

                                    // Example with set sizes: a target of 3 and a read list with 0
                                    // duplicates, 1 stale entry and 1 missing entry give 3 <= 2,
                                    // which is false, so the incremental path runs. Since there is
                                    // a stale entry, the counter becomes the read count minus 1
                                    // and only the stale entry is overwritten; the missing one
                                    // waits for the next round.
                                    Teamlist intersection = teamlist.Duplicates();
                                    Teamlist removed = teamlist.Difference(teamlist_);
                                    Teamlist added = teamlist_.Difference(teamlist);
                                    List<Task> tasks = new List<Task>();

                                    // If the changes needed are at least as many as the target
                                    // list, rewriting item by item is not attempted. A non-empty
                                    // list gets a single NotPresent entry written, with the
                                    // counter set to -1; an empty list gets every target item
                                    // written.
                                    if (teamlist_.Count <= intersection.Count + removed.Count + added.Count)
                                    {
                                        if (teamlist.Count > 0) // kick this transmitter out of the team list
                                        {
                                            tasks.Add(new Task(null, TaskType.TransmitterSetTeamList, new object[] { transmitter.Address,
                                                              (int)TransmitterKindOf.NotPresent, (ulong)0 }));
                                            transmitter.TeamListUpdatedCount = -1;
                                        }
                                        else
                                            foreach (Teamlist.Item item in teamlist_)
                                            {
                                                tasks.Add(new Task(null, TaskType.TransmitterSetTeamList, new object[] { transmitter.Address,
                                                                   (int)item.Parameter, item.Address }));
                                            }
                                    }
                                    else
                                    {
                                        if (intersection.Count > 0 || removed.Count > 0)
                                        {
                                            // Counts the entries expected to remain after the
                                            // duplicates and stale entries are overwritten. A
                                            // result of 0 or less becomes -1, which the
                                            // write-response handler treats as "re-read now".
                                            transmitter.TeamListUpdatedCount = teamlist.Count - (intersection.Count + removed.Count);
                                            if (transmitter.TeamListUpdatedCount <= 0)
                                                transmitter.TeamListUpdatedCount = -1;

                                            foreach (Teamlist.Item item in intersection)
                                            {
                                                tasks.Add(new Task
                                                              (
                                                                  null,
                                                                  TaskType.TransmitterSetTeamList,
                                                                  new object[]
                                                                  {
                                                                      transmitter.Address,
                                                                      (int)TransmitterKindOf.Unregistered,
                                                                      item.Address
                                                                  }
                                                              )
                                                    );
                                            }
                                            foreach (Teamlist.Item item in removed)
                                            {
                                                tasks.Add(new Task
                                                              (
                                                                  null,
                                                                  TaskType.TransmitterSetTeamList,
                                                                  new object[]
                                                                  {
                                                                      transmitter.Address,
                                                                      (int)TransmitterKindOf.Unregistered,
                                                                      item.Address
                                                                  }
                                                              )
                                                    );
                                            }
                                        }
                                        else
                                            foreach (Teamlist.Item item in added)
                                            {
                                                tasks.Add(new Task
                                                              (
                                                                  null,
                                                                  TaskType.TransmitterSetTeamList,
                                                                  new object[]
                                                                  {
                                                                      transmitter.Address,
                                                                      (int)item.Parameter, item.Address
                                                                  }
                                                              )
                                                    );
                                            }
                                    }

                                    // All the writes go into the queue in one call.
                                    Queue.Enqueue(tasks);
                                }
                                else
                                {
                                    // A matching team list during a manual activation persists the
                                    // transmitter, rebuilds the base-station team lists, and
                                    // requests indication 5. SetIndicationComplete then finishes
                                    // the activation when the transmitter answers.
                                    if (transmitter.IsInActivationProcess && (_transmittersSearchParameters & SearchParameters.AutoActivation) != SearchParameters.AutoActivation)
                                    {
                                        using (IInternalDatastoreSession session = DatabaseManager.Instance.CreateDatastoreSession())
                                        {
                                            session.Save(transmitter);

                                            lock (_baseStations.SyncRoot)
                                            {
                                                IBaseStation connected = _baseStations.Connected;
                                                if (connected != null)
                                                    connected.TeamList = Transmitters.GenerateTeamlistForBaseStation();
                                                foreach (IBaseStation baseStation in _baseStations)
                                                    if (baseStation.IsMaster)
                                                    {
                                                        baseStation.TeamList = Transmitters.GenerateTeamlistForBaseStation();
                                                        session.Save(baseStation);
                                                    }
                                            }

                                            session.Commit();
                                        }
                                        transmitter.Indication_type = 5;
                                        Queue.Enqueue(new Task(null, TaskType.TransmitterSetIndication, new object[] { transmitter.Address, 5 }, TaskType.TransmitterOnlineDataCallback, null, null));
                                    }
                                    else
                                    {
                                        // A match outside a manual activation only marks the
                                        // transmitter synchronized.
                                        SetTeamListSynchronizedTrue(transmitter);
                                    }
                                }
                            }
                    }
                    catch (Exception ex)
                    {
                        Logger.HandleException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Runs for each acknowledged team-list write while the transmitter is activating or out of
        /// sync, and only when AutoActivation is not set.
        /// </summary>
        private void CheckTransmitterTeamlistUpdate(object sender, TransmitterResponseEventArgs e)
        {
            ITransmitter transmitter = TransmitterGet(e.Address);
            if (transmitter != null)
                if (transmitter.IsInActivationProcess || (transmitter.TeamListSynchronized == false))
                {
                    if ((_transmittersSearchParameters & SearchParameters.AutoActivation) != SearchParameters.AutoActivation)
                    {
                        List<Task> tasks = new List<Task>();
                        lock (transmitter.SyncRoot)
                        {
                            // Example: after a non-empty list is rewritten the counter is -1; the
                            // acknowledgment raises it to 0 and a read is queued. With a counter
                            // of 2 and 3 expected entries, one acknowledgment brings it to 3 and
                            // triggers the read.
                            transmitter.TeamListUpdatedCount++;
                            Teamlist localtransmitterlist = GenerateTeamlistForTransmitter();
                            // Each written entry raises the counter. The team list is read back
                            // once the counter reaches the expected length, or exactly when it
                            // climbs from -1 to 0. That read feeds TransmitterUpdateTeamlist
                            // again, repeating until the lists match.
                            if (transmitter.TeamListUpdatedCount >= localtransmitterlist.Count || (transmitter.TeamListUpdatedCount == 0))
                            {
                                tasks.Add(new Task(null, TaskType.TransmitterGetTeamList, new object[] { transmitter.Address }));

                                Queue.Enqueue(tasks);
                            }
                        }
                    }
                    else return;
                }
        }

        /// <summary>
        /// Reacts to an indication acknowledgment from an activating transmitter showing indication
        /// 5. It ends the activation stored in _activatingTransmitter, since only one is tracked,
        /// and then marks this transmitter synchronized.
        /// </summary>
        private void SetIndicationComplete(object sender, TransmitterResponseEventArgs e)
        {
            ITransmitter transmitter = TransmitterGet(e.Address);
            if (transmitter != null)
                if ((transmitter.IsInActivationProcess) && (transmitter.Indication_type == 5)
                    && ((_transmittersSearchParameters & SearchParameters.AutoActivation) != SearchParameters.AutoActivation))
                {
                    transmitter.Indication_type = 0;
                    TransmitterActivationFinished(this, EventArgs.Empty);
                    lock (transmitter.SyncRoot)
                    {
                        SetTeamListSynchronizedTrue(transmitter);
                    }
                }
        }

        /// <summary>
        /// Routes acknowledgments by request name, and other names are ignored. A settings-write
        /// acknowledgment queues a settings read for the same address.
        /// </summary>
        public void _OnTransmitterResponse(object sender, TransmitterResponseEventArgs e)
        {
            if (e.Request == "WRITE_TX_TEAM_LIST")
                CheckTransmitterTeamlistUpdate(sender, e);
            else if (e.Request == "SHOW_INDICATION")
                SetIndicationComplete(sender, e);
            else if (e.Request == "WRITE_MCU_SETTINGS")
                _service.Queue.Enqueue(new Task(null, TaskType.TransmitterGetSettings, new object[] { e.Address }));
        }

        /// <summary>
        /// Updates the settings first, then the snapshots.
        /// </summary>
        public void _OnTransmitterSettings(object sender, TransmitterSettingsEventArgs e)
        {
            TransmitterUpdateSettings(sender, e);
            RuntimeInformationUpdate();
        }

        public void _OnTransmitterTeamlist(object sender, TransmitterTeamlistEventArgs e)
        {
            TransmitterUpdateTeamlist(sender, e);
            RuntimeInformationUpdate();
        }

        /// <summary>
        /// Queued only for addresses in the live collection; the same check guards the file-delete
        /// request below.
        /// </summary>
        public void TransmitterGetOnlineHeader(ulong txAddress)
        {
            if (_transmitters[txAddress] != null)
                Queue.Enqueue(new Task(null, TaskType.TransmitterGetOnlineHeader, new object[] { txAddress }));
        }

        public void TransmitterDoFilesDelete(ulong txAddress)
        {
            if (_transmitters[txAddress] != null)
                Queue.Enqueue(new Task(null, TaskType.TransmitterDoFilesDelete, new object[] { txAddress }));
        }

        /// <summary>
        /// A closed connection clears the transmitter's live status, settings and header, refreshes
        /// the snapshots, and then forwards the event synchronously. Unknown addresses still
        /// refresh and forward.
        /// </summary>
        public void _OnTransmitterConnectionClose(object sender, TransmitterAddressEventArgs e)
        {
            Transmitter transmitter = Transmitters[e.Address] as Transmitter;
            if (transmitter != null)
            {
                transmitter.Status = null;
                transmitter.Settings = null;
                transmitter.OnlineHeader = null;
            }

            RuntimeInformationUpdate();

            if (_onTransmitterConnectionClose != null)
                _onTransmitterConnectionClose(sender, e);
        }
        /// <summary>
        /// For a known transmitter, requests status and settings and only then forwards the event.
        /// Unknown addresses are ignored entirely.
        /// </summary>
        public void _OnTransmitterConnectionOpen(object sender, TransmitterAddressEventArgs e)
        {
            Transmitter transmitter = Transmitters[e.Address] as Transmitter;
            if (transmitter != null)
            {
                // In the session tool, only transmitters in an online session are queried when
                // their connection opens.
                if ((transmitter.IsInOnlineSession) || (MMU.Application != MMU.CardioGXApplication.SessionTool))
                {
                    _service.Queue.Enqueue(new Task(null, TaskType.TransmitterGetStatus, new object[] { e.Address }));
                    _service.Queue.Enqueue(new Task(null, TaskType.TransmitterGetSettings, new object[] { e.Address }));
                    if (_onTransmitterConnectionOpen != null)
                        _onTransmitterConnectionOpen(sender, e);
                }
            }
        }


        public void _OnTransmitterFilePackage(object sender, TransmitterFilePackageEventArgs e)
        {
        }

        public void _OnTransmitterFileReadingProgress(object sender, TransmitterFileReadingProgressEventArgs e)
        {
        }

        public void _OnTransmitterFilesCount(object sender, TransmitterFilesCountEventArgs e)
        {
        }

        public void _OnTransmitterException(object sender, EventArgs<Team2TransmitterException> e)
        {
        }

        /// <summary>
        /// Forwarded synchronously with no processing.
        /// </summary>
        public void _OnTransmitterOnlineData(object sender, TransmitterOnlineDataEventArgs e)
        {
            if (_onTransmitterOnlineData != null)
                _onTransmitterOnlineData(sender, e);
        }

        /// <summary>
        /// Null headers are dropped without raising the event, while an unknown address still
        /// raises it.
        /// </summary>
        public void _OnTransmitterOnlineHeader(object sender, TransmitterOnlineHeaderEventArgs e)
        {
            if (e.OnlineHeader != null)
            {
                lock (Transmitters.SyncRoot)
                    if (Transmitters[e.Address] != null)
                        Transmitters[e.Address].OnlineHeader = e.OnlineHeader;
                if (this._OnlineHeaderReceived != null)
                    this._OnlineHeaderReceived(this, e);
            }
        }

        #endregion //Transmitters
        #region Search
        /// <summary>
        /// Flags for a search; AutoActivation and UseStoredNames may be combined.
        /// </summary>
        [Flags]
        private enum SearchParameters
        {
            None = 0,
            AutoActivation = 1,
            UseStoredNames = 2,
            /// <summary>
            /// Both flags set together form the package-only mode; testing for it requires both
            /// bits.
            /// </summary>
            OnlyPackageTransmitters = AutoActivation | UseStoredNames
        }
        /// <summary>
        /// Service Method
        /// </summary>
        public void TransmittersSearch(EventHandler<TransmittersAddressesEventArgs> intermediateResults, EventHandler<TransmitterAddressEventArgs> unplug, EventHandler<TransmittersSearchResultEventArgs> results,
            EventHandler<TransmitterAddressEventArgs> activated)
        {
            // The private overload takes activated before unplug, and the call passes them in that
            // order, so each callback reaches its own slot.
            TransmittersSearch(intermediateResults, activated, unplug, results, SearchParameters.None);
        }

        private void TransmittersSearch(EventHandler<TransmittersAddressesEventArgs> intermediateResults, EventHandler<TransmitterAddressEventArgs> activated, EventHandler<TransmitterAddressEventArgs> unplug,
            EventHandler<TransmittersSearchResultEventArgs> results, SearchParameters parameters)
        {
            // A search starts only from idle or an existing search. With no device connected, the
            // results callback receives an empty list right away.
            if ((CurrentActivity == Activity.None) || (CurrentActivity == Activity.Searching))
            {
                _transmittersSearchResults = results;
                if (Connected != DeviceType.None)
                {
                    _transmittersSearchTimeout = null;

                    _transmittersSearchIntermediateResults = intermediateResults;
                    _transmittersSearchActivated = activated;
                    _transmittersSearchUnplug = unplug;
                    _transmittersSearchParameters = parameters;
                    // Removing before adding keeps one subscription per handler when a search is
                    // restarted while already searching, since delegates to the same method and
                    // target compare equal.
                    OnTransmitterConnectionClose -= new EventHandler<TransmitterAddressEventArgs>(SearchTransmittersUnplugHandler);
                    OnTransmitterStatus -= new EventHandler<TransmitterStatusEventArgs>(OnTransmitterStatusEventHandler);
                    OnTransmitterConnectionClose += new EventHandler<TransmitterAddressEventArgs>(SearchTransmittersUnplugHandler);
                    OnTransmitterStatus += new EventHandler<TransmitterStatusEventArgs>(OnTransmitterStatusEventHandler);
                    // Setting the activity also re-arms the timer with a full 30 s period.
                    CurrentActivity = Activity.Searching;
                    switch (Connected)
                    {
                        case DeviceType.BaseStation:
                            lock (BaseStations.SyncRoot)
                            {
                                IBaseStation connected = BaseStations.Connected;
                                if (connected != null)
                                {
                                    ulong[][] tempfriendlyList = connected.TeamList;
                                    connected.TeamListOpened = 0;
                                    LogWriter.AddMessage("TransmittersSearch > BaseStationSetTeamList: tempfriendlyList.Length=" + tempfriendlyList.Length);
                                    // Sending the team list with flag 0 while searching lets
                                    // unlisted transmitters connect. Finalize sends it again with
                                    // flag 1.
                                    Queue.Enqueue(new Task(null, TaskType.BaseStationSetTeamList, new object[] { 0, tempfriendlyList }));
                                }
                            }
                            break;
                    }
                }
                else
                {
                    if (_transmittersSearchResults != null)
                        _transmittersSearchResults(this, new TransmittersSearchResultEventArgs(new ulong[0], Connected));
                }
            }
        }

        /// <summary>
        /// Builds the final candidate list without ending the search: auto-activated addresses
        /// first, then unregistered named transmitters. Any unregistered transmitter with settings
        /// and a status but no name is named first. The activity stays Searching until
        /// TransmittersSearchFinalize runs.
        /// </summary>
        public void TransmittersSearchInterrupt()
        {
            if (CurrentActivity == Activity.Searching)
            {
                if (_transmittersSearchTimeout != null)
                    _transmittersSearchTimeout.Dispose();

                List<ulong> addresses = new List<ulong>();

                addresses.AddRange(_transmittersSearchAutoActivated);

                lock (Transmitters.SyncRoot)
                    try
                    {
                        foreach (ITransmitter transmitter in Transmitters)
                            if (transmitter != null)
                                lock (transmitter.SyncRoot)
                                    if ((!transmitter.IsRegistered) && (transmitter.Settings != null) && (transmitter.Status != null) &&
                                    (transmitter.FriendlyName == -1))
                                    {
                                        Transmitters.GenerateFriendlyName(transmitter);
                                    }
                        foreach (ITransmitter transmitter in Transmitters)
                            if (transmitter != null)
                                lock (transmitter.SyncRoot)
                                    if ((!transmitter.IsRegistered) && (transmitter.FriendlyName != -1))
                                        addresses.Add(transmitter.Address);
                    }
                    catch (Exception ex)
                    {
                        Logger.HandleException(ex);
                    }
                addresses.Sort();
                // Keeps the lowest addresses that fit under the 84-transmitter ceiling. For
                // example, with 80 transmitters in the collection and 10 candidates, only the
                // first 4 are returned; a negative room is clamped to 0.
                addresses = addresses.GetRange(0, Math.Max(0, Math.Min(addresses.Count, 84 - (_transmitters as ITransmitterReadOnlyCollection).Count)));
                if (_transmittersSearchResults != null)
                    _transmittersSearchResults.BeginInvoke(this, new TransmittersSearchResultEventArgs(addresses.ToArray(), Connected, true), null, null);
            }
        }

        /// <summary>
        /// Timeout path of an activation: clears the activation flag, reports the address through
        /// the unplug callback, and forces a snapshot update.
        /// </summary>
        private void TransmitterActivationInterrupt(object sender, EventArgs e)
        {
            if (_transmittersActivationTimeout != null)
                _transmittersActivationTimeout.Dispose();

            ITransmitter transmitter = null;
            if (_activatingTransmitter != null)
            {
                lock (_activatingTransmitterSyncRoot)
                {
                    transmitter = _activatingTransmitter;
                    _activatingTransmitter = null;
                }
                if (transmitter != null)
                {
                    lock (transmitter.SyncRoot)
                        if (transmitter.IsInActivationProcess)
                        {
                            transmitter.IsInActivationProcess = false;
                        }
                    if (_transmittersSearchUnplug != null && transmitter != null)
                        _transmittersSearchUnplug(this, new TransmitterAddressEventArgs(transmitter.Address));
                    ConnectionsUpdate(true);
                }
            }
        }

        /// <summary>
        /// Success path of an activation: the same cleanup as the interrupt, but the activated
        /// callback is called instead of the unplug one.
        /// </summary>
        private void TransmitterActivationFinished(object sender, EventArgs e)
        {
            if (_transmittersActivationTimeout != null)
                _transmittersActivationTimeout.Dispose();

            ITransmitter transmitter = null;
            if (_activatingTransmitter != null)
            {
                lock (_activatingTransmitterSyncRoot)
                {
                    transmitter = _activatingTransmitter;
                    _activatingTransmitter = null;
                }
                if (transmitter != null)
                {
                    lock (transmitter.SyncRoot)
                        if (transmitter.IsInActivationProcess)
                        {
                            transmitter.IsInActivationProcess = false;
                        }
                    if (_transmittersSearchActivated != null && transmitter != null)
                        _transmittersSearchActivated(this, new TransmitterAddressEventArgs(transmitter.Address));
                    ConnectionsUpdate(true);
                }
            }
        }

        /// <summary>
        /// Starts activation of a transmitter in the charger that is unregistered or unnamed. It
        /// returns false only when TransmitterGet gives null, and returns true even when the
        /// conditions fail and nothing starts.
        /// </summary>
        public bool TransmittersSearchActivate(ulong Address)
        {
            ITransmitter transmitter = TransmitterGet(Address);
            if (transmitter == null)
                return false;
            lock (transmitter.SyncRoot)
                try
                {
                    if (!transmitter.IsRegistered || transmitter.FriendlyName == -1)
                    {
                        if ((((Transmitter)transmitter).State != StoredEntityState.Deleted) && (transmitter.Status != null) && (transmitter.Status.inCharger))
                        {
                            _activatingTransmitter = transmitter;
                            transmitter.IsInActivationProcess = true;

                            // This team-list read starts the exchange that
                            // TransmitterUpdateTeamlist and CheckTransmitterTeamlistUpdate carry
                            // on until the lists match.
                            Queue.Enqueue(new Task(null, TaskType.TransmitterGetTeamList, new object[] { transmitter.Address }, TaskType.TransmitterGetTeamListCallback, null, null));

                            // If the activation does not finish within 90 s,
                            // TransmitterActivationInterrupt clears the flag and reports the
                            // transmitter through the unplug callback.
                            _transmittersActivationTimeout = new Timeout(90000, new EventHandler<EventArgs>(TransmitterActivationInterrupt));

                            // Naming comes before TransmitterApplySettings, which skips a
                            // transmitter whose friendly name is still -1. Naming needs settings,
                            // so without them the write below is skipped.
                            if (transmitter.FriendlyName == -1 && transmitter.Settings != null)
                                Transmitters.GenerateFriendlyName(transmitter);
                            // A pending write would make TransmitterApplySettings only clear its
                            // mark, so the mark is cleared here first and the call below writes.
                            if (transmitter.ApplyingTxSettings)
                            {
                                TransmitterApplyingTxSettingsFinished(this, EventArgs.Empty);
                            }
                            TransmitterApplySettings(transmitter as ITransmitterReadOnly);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.HandleException(ex);
                }
            return true;
        }

        /// <summary>
        /// Reports an unplug only for addresses in the live collection.
        /// </summary>
        private void SearchTransmittersUnplugHandler(object sender, TransmitterAddressEventArgs e)
        {
            if ((Transmitters[e.Address] != null) && (_transmittersSearchUnplug != null))
                _transmittersSearchUnplug(this, new TransmitterAddressEventArgs(e.Address));
        }

        /// <summary>
        /// During a search, a transmitter in the charger that holds any new or old files has them
        /// deleted.
        /// </summary>
        private void OnTransmitterStatusEventHandler(object sender, TransmitterStatusEventArgs e)
        {
            if (e.Status.inCharger)
                if (e.Status.numberOfNewFiles > 0 || e.Status.numberOfOldFiles > 0)
                    TransmitterDoFilesDelete(e.Address);
        }
        
        public void TransmittersSearchFinalize()
        {
            if (CurrentActivity == Activity.Searching)
            {
                if (_transmittersSearchTimeout != null)
                    _transmittersSearchTimeout.Dispose();
                switch (Connected)
                {
                    case DeviceType.BaseStation:
                        if (BaseStations.Connected != null)
                        {
                            // The team list is sent with flag 1 and TeamListOpened is set to 1,
                            // closing what TransmittersSearch opened with flag 0.
                            LogWriter.AddMessage("TransmittersSearchFinalize > BaseStationSetTeamList: Connected.TeamList.Length=" + BaseStations.Connected.TeamList.Length);
                            Queue.Enqueue(
                                            new Task
                                                (
                                                    null,
                                                    TaskType.BaseStationSetTeamList,
                                                    new object[] { 1, BaseStations.Connected.TeamList },
                                                    TaskType.BaseStationOkCallback,
                                                    null,
                                                    null
                                                )
                                            );
                            BaseStations.Connected.TeamListOpened = 1;
                        }
                        break;
                }
                // Returning to idle also re-arms the timer for 30 s.
                CurrentActivity = Activity.None;
                OnTransmitterConnectionClose -= new EventHandler<TransmitterAddressEventArgs>(SearchTransmittersUnplugHandler);
                OnTransmitterStatus -= new EventHandler<TransmitterStatusEventArgs>(OnTransmitterStatusEventHandler);
                // Clearing the callbacks after the handlers are removed ensures no late status or
                // unplug reaches a finished search.
                _transmittersSearchActivated = null;
                _transmittersSearchIntermediateResults = null;
                _transmittersSearchUnplug = null;
                _transmittersSearchResults = null;
                _transmittersSearchAutoActivated.Clear();
            }
        }
        #endregion //Search
        #endregion //Method

        #endregion //Transmitter

        #region IDisposable Members

        public void Dispose()
        {
            try
            {
                // The timer goes first, so no new tick starts work while the rest is torn down.
                _hardwareBackgroundRequestingTimer.Dispose();

                lock (_checkConnectionSyncRoot)
                {
                    // Clearing the flag lets the check thread's wait loop exit before the join.
                    _waitingForCallback = false;
                    if (_checkConnectionToBSThread != null)
                        if (_checkConnectionToBSThread.IsAlive)
                            if (!_checkConnectionToBSThread.Join(1000))
                                try
                                {
                                    // A connection-check thread that does not exit within 1 s of
                                    // the flag being cleared is aborted.
                                    _checkConnectionToBSThread.Abort();
                                }
                                catch (System.Threading.ThreadStateException)
                                { }
                }

                // Stops the service and closes its factories.
                _service.Dispose();

                // Runs in finally so the singleton is dropped even if disposal throws, allowing
                // Instance to build a new one.
                _initialized = false;
            }
            finally
            {
                _instance = null;
            }
        }
        #endregion

        /// <summary>
        /// Runs the connection check on its own thread and returns at once; the callback is the
        /// only way the result comes back.
        /// </summary>
        public void CheckConnectionToBaseStation(EventHandler<EventArgs> callback)
        {
            lock (_checkConnectionSyncRoot)
                _checkConnectionToBSThread = Common.ExecuteThread(
                    delegate()
                    {
                        EventHandler<EventArgs> callback_ = callback;
                        try
                        {
                            // When the service is not started, no check is queued and the callback
                            // gets the current availability.
                            if (_service.Started)
                            {
                                _waitingForCallback = true;
                                _service.Queue.Enqueue(
                                    new Task(
                                        delegate(object sender, EventArgs e)
                                        {
                                            _waitingForCallback = false;
                                        },
                                        TaskType.ServiceIsBaseStationConnected, new object[] { (ulong)0 }));
                                while (_waitingForCallback)
                                {
                                    Thread.Sleep(10);
                                    Application.DoEvents();
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                        // The callback gets EventArgs<bool> with the base station's availability,
                        // whether or not the check ran or threw.
                        if (callback_ != null)
                            callback(this, new EventArgs<bool>((Available & DeviceType.BaseStation) == DeviceType.BaseStation));
                    }
                    );
        }

        #region Timer
        /// <summary>
        /// Timer callback, run every 30 s on a pool thread. With the service started, it either
        /// discovers, connects, or clears the finder message, and then polls status when connected.
        /// With the service stopped, it calls InitializeService.
        /// </summary>
        private void HardwareBackgroundRequesting(Object state)
        {
            #region Hardware requesting

            if (_service.Started)
            {
                try
                {
                    if (Connected != DeviceType.BaseStation)
                    {
                        // Runs discovery when no finder message is cached and no search is in
                        // progress, or when an unconfigured base station exists outside the
                        // configuring phase. The in-progress flag keeps the 30 s timer from
                        // queuing a second search.
                        if (((_latestFinderMessage == null) && (!_findingBaseStationMessageState)) || (HasUnconfiguredBaseStations() && (!_configuringBaseStationState)))
                        {
                            _findingBaseStationMessageState = true;
                            _service.FindBaseStations();
                        }
                        else if ((_latestFinderMessage != null) && (CheckConnectionToBaseStation()) && (Connections.ConnectedBaseStation != null))
                        {
                            // Base stations reporting firmware "c20100304a2" are connected in WLAN
                            // mode; all others use BS mode. The same string selects a separate
                            // settings path in _OnBaseStationSettings.
                            _service.Connect(DeviceType.BaseStation, String.Format("net.tcp://{0}:11100", _latestFinderMessage.BS_ip), _latestFinderMessage.BS_ip_broadcast, Convert.ToUInt64(_latestFinderMessage.BS_serialnumber), _latestFinderMessage.BS_sw_version == "c20100304a2" ? Team2.Communication.Interface.Team2Mode.WLAN : Team2.Communication.Interface.Team2Mode.BS);
                            // Reached only after the connection check confirmed availability
                            // within its 30 s limit and the snapshot has a connected station. The
                            // finder message just used is then saved for the next
                            // InitializeService.
                            TrySaveLatestFinderMessage();
                        }
                        else
                        {
                            // Clearing both the message and the in-progress flag makes the next
                            // tick start a new discovery.
                            ClearLatestFinderMessage();
                        }
                    }

                    if ((Connected == DeviceType.BaseStation) && !_configuringBaseStationState)
                    {
                        // Example: the last status arrived 100 s ago and the last status request
                        // went out 20 s ago, so the station is reported lost. If no request went
                        // out in the last 90 s, nothing is reported.
                        _service.Queue.Enqueue(new Task(null, TaskType.BaseStationGetStatus, null));
                        // Declares the base station lost only when no status has arrived for over
                        // 90 s while status requests have gone out within those 90 s, so a quiet
                        // queue alone never triggers a disconnect. The request timestamp is reset
                        // to MinValue so the loss is reported once.
                        if ((DateTime.Now - BaseStationStatusTimestamp > BS_STATUS_TIMEOUT) && (DateTime.Now - _service.Queue.BaseStationGetStatusTimestamp <= BS_STATUS_TIMEOUT))
                        {
                            _service.Queue.BaseStationGetStatusTimestamp = DateTime.MinValue;
                            _OnBaseStationConnection(false);
                        }
                    }
                }
                catch
                {
                    // Any exception in a tick, including the connection check's timeout, clears
                    // the finder message, so the next tick starts over with discovery.
                    ClearLatestFinderMessage();
                }
            }
            else
                InitializeService();
            #endregion //Hardware requesting
        }

        private bool CheckConnectionToBaseStation()
        {
            if (_service.Started)
            {
                System.Threading.AutoResetEvent waitingForCallback = new System.Threading.AutoResetEvent(false);

                _service.Queue.Enqueue(new Task(delegate(object sender, EventArgs e) { waitingForCallback.Set(); }, TaskType.ServiceIsBaseStationConnected, new object[] { _latestFinderMessage.BS_ip_broadcast, Convert.ToUInt64(_latestFinderMessage.BS_serialnumber) }));
                // Waits up to 30 s on a pool thread for the connection check. A timeout throws and
                // is handled by the caller's catch. Precondition: _latestFinderMessage is
                // non-null.
                if (!waitingForCallback.WaitOne(30000, false))
                    throw new TimeoutException("ServiceIsBaseStationConnected: timeout");

                // The handlers update Available while the wait runs, so by now it reflects the
                // outcome of the check.
                return (Available & DeviceType.BaseStation) == DeviceType.BaseStation;
            }
            return false;
        }

        /// <summary>
        /// Reloads both collections, reads the cached finder message, starts the service (which
        /// blocks until the start task reports), arms the timer with due time 0 for an immediate
        /// tick, and marks the manager initialized. _initialized becomes true even when the start
        /// failed; the next tick then finds the service stopped and calls this method again.
        /// </summary>
        public void InitializeService()
        {
            lock (_syncRoot)
            {
                using (IInternalDatastoreSession session = DatabaseManager.Instance.CreateDatastoreSession())
                {
                    session.Load(_transmitters);
                    session.Load(_baseStations);
                }

                _latestFinderMessage = TryGetLatestFinderMessage();

                _service.Start();
                
                _hardwareBackgroundRequestingTimer.Change(0, _hardwareBackgroundRequestingPeriod);
                
                _initialized = true;
            }
        }

        /// <summary>
        /// Passed to Disconnect as the stop task's callback; setting the event wakes
        /// DisconnectService.
        /// </summary>
        private void BaseStationClientStopped(object sender, EventArgs e)
        {
            disconnectEvent.Set();
        }

        /// <summary>
        /// Marks the manager uninitialized, disconnects, waits for the stop callback, and then
        /// disarms the timer.
        /// </summary>
        public void DisconnectService()
        {
            lock (_syncRoot)
            {
                _initialized = false;
                disconnectEvent.Reset();
                _service.Disconnect(BaseStationClientStopped);
                // Waits at most 5 s for the stop-client callback, then disarms the timer whether
                // or not it arrived.
                disconnectEvent.WaitOne(disconnectTimeout, false);

                _hardwareBackgroundRequestingTimer.Change(-1, -1);
            }
        }

        /// <summary>
        /// Disposes the service, which stops it and closes both factories, then waits on
        /// disconnectEvent for at most the disconnect timeout.
        /// </summary>
        public void CleanupFactories()
        {
            lock (_syncRoot)
            {
                disconnectEvent.Reset();
                _service.Dispose();
                disconnectEvent.WaitOne(disconnectTimeout, false);
            }
        }

        /// <summary>
        /// The filter is not consulted; every registered transmitter is removed.
        /// </summary>
        public void ClearHardwareInfo(HardwareInfo filter)
        {
            TransmittersRemoveAll();
        }

        #region HandlerFunction

        #region HandlerFunction transmitters

        /// <summary>
        /// Backing delegate for online data, raised synchronously by _OnTransmitterOnlineData.
        /// </summary>
        private event EventHandler<TransmitterOnlineDataEventArgs> _onTransmitterOnlineData;
        public event EventHandler<TransmitterOnlineDataEventArgs> OnTransmitterOnlineData
        {
            add
            {
                EventHandler<TransmitterOnlineDataEventArgs> o = _onTransmitterOnlineData;
                EventHandler<TransmitterOnlineDataEventArgs> n;
                do
                {
                    n = o;
                    EventHandler<TransmitterOnlineDataEventArgs> n2 = (EventHandler<TransmitterOnlineDataEventArgs>)Delegate.Combine(n, value);
                    o = System.Threading.Interlocked.CompareExchange<EventHandler<TransmitterOnlineDataEventArgs>>(ref _onTransmitterOnlineData, n2, n);
                }
                while (o != n);
            }
            remove
            {
                EventHandler<TransmitterOnlineDataEventArgs> o = _onTransmitterOnlineData;
                EventHandler<TransmitterOnlineDataEventArgs> n;
                do
                {
                    n = o;
                    EventHandler<TransmitterOnlineDataEventArgs> n2 = (EventHandler<TransmitterOnlineDataEventArgs>)Delegate.Remove(n, value);
                    o = System.Threading.Interlocked.CompareExchange<EventHandler<TransmitterOnlineDataEventArgs>>(ref _onTransmitterOnlineData, n2, n);
                }
                while (o != n);
            }
        }

        /// <summary>
        /// Backing delegate for transmitter status. TransmittersSearch adds its file-delete handler
        /// here for the duration of the search.
        /// </summary>
        private event EventHandler<TransmitterStatusEventArgs> _onTransmitterStatus;
        public event EventHandler<TransmitterStatusEventArgs> OnTransmitterStatus
        {
            add
            {
                EventHandler<TransmitterStatusEventArgs> o = _onTransmitterStatus;
                EventHandler<TransmitterStatusEventArgs> n;
                do
                {
                    n = o;
                    EventHandler<TransmitterStatusEventArgs> n2 = (EventHandler<TransmitterStatusEventArgs>)Delegate.Combine(n, value);
                    o = System.Threading.Interlocked.CompareExchange<EventHandler<TransmitterStatusEventArgs>>(ref _onTransmitterStatus, n2, n);
                }
                while (o != n);
            }
            remove
            {
                EventHandler<TransmitterStatusEventArgs> o = _onTransmitterStatus;
                EventHandler<TransmitterStatusEventArgs> n;
                do
                {
                    n = o;
                    EventHandler<TransmitterStatusEventArgs> n2 = (EventHandler<TransmitterStatusEventArgs>)Delegate.Remove(n, value);
                    o = System.Threading.Interlocked.CompareExchange<EventHandler<TransmitterStatusEventArgs>>(ref _onTransmitterStatus, n2, n);
                }
                while (o != n);
            }
        }

        /// <summary>
        /// Backing delegate for base-station responses, raised by _OnBaseStationResponse.
        /// </summary>
        private event EventHandler<BaseStationResponseEventArgs> _onBaseStationResponse;
        public event EventHandler<BaseStationResponseEventArgs> OnBaseStationResponse
        {
            add
            {
                EventHandler<BaseStationResponseEventArgs> o = _onBaseStationResponse;
                EventHandler<BaseStationResponseEventArgs> n;
                do
                {
                    n = o;
                    EventHandler<BaseStationResponseEventArgs> n2 = (EventHandler<BaseStationResponseEventArgs>)Delegate.Combine(n, value);
                    o = System.Threading.Interlocked.CompareExchange<EventHandler<BaseStationResponseEventArgs>>(ref _onBaseStationResponse, n2, n);
                }
                while (o != n);
            }
            remove
            {
                EventHandler<BaseStationResponseEventArgs> o = _onBaseStationResponse;
                EventHandler<BaseStationResponseEventArgs> n;
                do
                {
                    n = o;
                    EventHandler<BaseStationResponseEventArgs> n2 = (EventHandler<BaseStationResponseEventArgs>)Delegate.Remove(n, value);
                    o = System.Threading.Interlocked.CompareExchange<EventHandler<BaseStationResponseEventArgs>>(ref _onBaseStationResponse, n2, n);
                }
                while (o != n);
            }
        }

        /// <summary>
        /// Backing delegate for base-station team lists, raised by _OnBaseStationTeamlist.
        /// </summary>
        private event EventHandler<BaseStationTeamlistEventArgs> _onBaseStationTeamlist;
        public event EventHandler<BaseStationTeamlistEventArgs> OnBaseStationTeamlist
        {
            add
            {
                EventHandler<BaseStationTeamlistEventArgs> o = _onBaseStationTeamlist;
                EventHandler<BaseStationTeamlistEventArgs> n;
                do
                {
                    n = o;
                    EventHandler<BaseStationTeamlistEventArgs> n2 = (EventHandler<BaseStationTeamlistEventArgs>)Delegate.Combine(n, value);
                    o = System.Threading.Interlocked.CompareExchange<EventHandler<BaseStationTeamlistEventArgs>>(ref _onBaseStationTeamlist, n2, n);
                }
                while (o != n);
            }
            remove
            {
                EventHandler<BaseStationTeamlistEventArgs> o = _onBaseStationTeamlist;
                EventHandler<BaseStationTeamlistEventArgs> n;
                do
                {
                    n = o;
                    EventHandler<BaseStationTeamlistEventArgs> n2 = (EventHandler<BaseStationTeamlistEventArgs>)Delegate.Remove(n, value);
                    o = System.Threading.Interlocked.CompareExchange<EventHandler<BaseStationTeamlistEventArgs>>(ref _onBaseStationTeamlist, n2, n);
                }
                while (o != n);
            }
        }

        public Event<EventArgs> OnBaseStationReset
        {
            get { return _onBaseStationReset; }
            set { _onBaseStationReset = value; }
        }

        /// <summary>
        /// Internal event. TransmittersSearch adds its unplug handler here, and
        /// TransmittersSearchFinalize removes it.
        /// </summary>
        private event EventHandler<TransmitterAddressEventArgs> _onTransmitterConnectionClose;
        internal event EventHandler<TransmitterAddressEventArgs> OnTransmitterConnectionClose
        {
            add
            {
                EventHandler<TransmitterAddressEventArgs> o = _onTransmitterConnectionClose;
                EventHandler<TransmitterAddressEventArgs> n;
                do
                {
                    n = o;
                    EventHandler<TransmitterAddressEventArgs> n2 = (EventHandler<TransmitterAddressEventArgs>)Delegate.Combine(n, value);
                    o = System.Threading.Interlocked.CompareExchange<EventHandler<TransmitterAddressEventArgs>>(ref _onTransmitterConnectionClose, n2, n);
                }
                while (o != n);
            }
            remove
            {
                EventHandler<TransmitterAddressEventArgs> o = _onTransmitterConnectionClose;
                EventHandler<TransmitterAddressEventArgs> n;
                do
                {
                    n = o;
                    EventHandler<TransmitterAddressEventArgs> n2 = (EventHandler<TransmitterAddressEventArgs>)Delegate.Remove(n, value);
                    o = System.Threading.Interlocked.CompareExchange<EventHandler<TransmitterAddressEventArgs>>(ref _onTransmitterConnectionClose, n2, n);
                }
                while (o != n);
            }
        }

        /// <summary>
        /// Internal event, raised by _OnTransmitterConnectionOpen for known transmitters.
        /// </summary>
        private event EventHandler<TransmitterAddressEventArgs> _onTransmitterConnectionOpen;
        internal event EventHandler<TransmitterAddressEventArgs> OnTransmitterConnectionOpen
        {
            add
            {
                EventHandler<TransmitterAddressEventArgs> o = _onTransmitterConnectionOpen;
                EventHandler<TransmitterAddressEventArgs> n;
                do
                {
                    n = o;
                    EventHandler<TransmitterAddressEventArgs> n2 = (EventHandler<TransmitterAddressEventArgs>)Delegate.Combine(n, value);
                    o = System.Threading.Interlocked.CompareExchange<EventHandler<TransmitterAddressEventArgs>>(ref _onTransmitterConnectionOpen, n2, n);
                }
                while (o != n);
            }
            remove
            {
                EventHandler<TransmitterAddressEventArgs> o = _onTransmitterConnectionOpen;
                EventHandler<TransmitterAddressEventArgs> n;
                do
                {
                    n = o;
                    EventHandler<TransmitterAddressEventArgs> n2 = (EventHandler<TransmitterAddressEventArgs>)Delegate.Remove(n, value);
                    o = System.Threading.Interlocked.CompareExchange<EventHandler<TransmitterAddressEventArgs>>(ref _onTransmitterConnectionOpen, n2, n);
                }
                while (o != n);
            }
        }
        #endregion //HandlerFunction transmitters

        #region HandlerFunction general

        /// <summary>
        /// Clears the live state of every transmitter and of the connected station but keeps all
        /// entries, then forces a connections update.
        /// </summary>
        public void ConnectionsReset()
        {
            lock (Transmitters.SyncRoot)
                foreach (ITransmitterReadOnly transmitter in Transmitters as ITransmitterReadOnlyCollection)
                {
                    ((Transmitter)transmitter).Status = null;
                    ((Transmitter)transmitter).Settings = null;
                }
            BaseStations.Connected = null;
            ConnectionsUpdate(true);
        }
        /// <summary>
        /// Runs the stop and start on another thread, so the caller is not held by the start wait.
        /// </summary>
        public void Reconnect()
        {
            Common.ExecuteThread(
                                    delegate()
                                    {
                                        _service.Stop();
                                        _service.Start();
                                    }
                                );
        }
        #endregion //HandlerFunction general

        #region HandlerFunction baseStations

        /// <summary>
        /// Handles the addresses first, then runs a non-forced snapshot update.
        /// </summary>
        public void _OnBaseStationAddresses(object sender, BaseStationAddressesEventArgs e)
        {
            BaseStationsUpdateAddresses(sender, e);
            RuntimeInformationUpdate();
        }

        /// <summary>
        /// Example: Available holds BaseStation and Dongle, and the state is anything but Opened;
        /// only the BaseStation bit is removed, leaving Dongle.
        /// </summary>
        public void _OnBaseStationCommunicationState(object sender, CommunicationStateAddressEventArgs e)
        {
            bool isAvailable = (e.State == System.ServiceModel.CommunicationState.Opened);
            // Changes only the BaseStation bit of Available and leaves any other device bits as
            // they are.
            Available =
                (isAvailable) ?
                    Available | DeviceType.BaseStation :
                    Available & ~DeviceType.BaseStation;
            // Losing availability while connected to a base station also disconnects the client.
            if ((Connected == DeviceType.BaseStation) && (!isAvailable))
                _service.Disconnect();
            // During configuration the status timestamp is not refreshed, so the timer's 90 s loss
            // check does not depend on it.
            if ((isAvailable) && (!_configuringBaseStationState))
                BaseStationStatusTimestamp = DateTime.Now;
            BaseStationsUpdateConnected(isAvailable);
            RuntimeInformationUpdate();
        }

        /// <summary>
        /// Handles a connection change that has no communication state, as the timer does when
        /// statuses stop arriving. Unlike the state handler, it does not refresh the status
        /// timestamp.
        /// </summary>
        public void _OnBaseStationConnection(bool isAvailable)
        {
            Available =
                (isAvailable) ?
                    Available | DeviceType.BaseStation :
                    Available & ~DeviceType.BaseStation;
            if ((Connected == DeviceType.BaseStation) && (!isAvailable))
                _service.Disconnect();
            BaseStationsUpdateConnected(isAvailable);
            // A base station reappearing after an apply-settings reboot returns the manager to the
            // configured state.
            if (_state == ManagerState.Rebooting)
                _state = ManagerState.ConfiguredBaseStation;
            RuntimeInformationUpdate();
        }

        /// <summary>
        /// Drives base-station configuration from settings replies. An unconfigured station has
        /// settings sent to it and the handshake flag set; the next reply applies those settings
        /// and waits for a reboot. A configured station's reply is merged into its record. Nothing
        /// happens without a finder message.
        /// </summary>
        public void _OnBaseStationSettings(object sender, BaseStationSettingsEventArgs e)
        {           
            if (_latestFinderMessage == null)
            {
                LogWriter.AddMessage(String.Format("SERVICE CALLBACK HANDLER: _OnBaseStationSettings: latestFinderMessage == null"));
                return;
            }
            if (_latestFinderMessage.BS_sw_version == "c20100304a2")
            {
                LogWriter.AddMessage(String.Format("SERVICE CALLBACK HANDLER: _OnBaseStationSettings: VERSION c20100304a2"));
                BaseStationUpdateSettings(e.Settings);
                ConnectionsUpdate(true);
                return;
            }
            // The remaining steps need a connected station; without one, the reply is dropped.
            IBaseStation baseStation = BaseStations.Connected;
            if (baseStation == null)
            {
                LogWriter.AddMessage(String.Format("SERVICE CALLBACK HANDLER: _OnBaseStationSettings: Base station is null: return"));
                return;
            }

            // Stations with no role are given one from IsMaster only if configured; an
            // unconfigured station without a role stops here.
            if (String.IsNullOrEmpty(baseStation.Role))
            {
                if (baseStation.IsConfigured)
                {
                    if (baseStation.IsMaster)
                        baseStation.Role = "master";
                    else
                        baseStation.Role = "slave";
                }
                else
                {
                    LogWriter.AddMessage(String.Format("SERVICE CALLBACK HANDLER: _OnBaseStationSettings: Base station role empty: return"));
                    return;
                }
            }
            string messageLog = "SERVICE CALLBACK HANDLER: _OnBaseStationSettings: ";
            messageLog += String.Format("_latestFinderMessage.BS_Mode {0}\nbaseStation.IsConfigured {1}\n", _latestFinderMessage.BS_Mode.ToString(), baseStation.IsConfigured.ToString());
            // Second settings response after a set: apply the settings, then wait for the reboot.
            // Clearing the finder message forces a fresh discovery.
            if (_setSettingsBaseStationState)
            {
                _setSettingsBaseStationState = false;
                messageLog += "BaseStationApplySettings\n";
                LogWriter.AddMessage(messageLog);
                Queue.Enqueue(new Task(null, TaskType.BaseStationDoApplySettings, new object[] { baseStation.Settings }));
                _configuringBaseStationState = false;
                _state = ManagerState.Rebooting;
                ClearLatestFinderMessage();
                return;
            }
            Team2.Communication.Interface.BsSettings settings = null;
            if ((_latestFinderMessage.BS_Mode == Team2.Communication.Interface.BsMode.Unconfigured) || (!baseStation.IsConfigured))
            {
                messageLog += String.Format(" BaseStationSetSettings start\n");
                _setSettingsBaseStationState = true;
                // Rewrites the cached finder message's mode, so the next pass through this method
                // no longer sees Unconfigured.
                _latestFinderMessage.BS_Mode = baseStation.IsMaster ? Team2.Communication.Interface.BsMode.Master : Team2.Communication.Interface.BsMode.Slave;

                // The stored settings XML forms the base of the new settings, and a malformed
                // document throws out of this handler.
                XmlSerializer serializer = new XmlSerializer(typeof(Team2.Communication.Interface.BsSettings));
                using (TextReader reader = new StringReader(baseStation.SettingsXml))
                    baseStation.Settings = (Team2.Communication.Interface.BsSettings)serializer.Deserialize(reader);
                
                if (_latestFinderMessage.BS_Mode == Team2.Communication.Interface.BsMode.Slave)
                {
                    IBaseStation master = null;
                    for (int i = 0; i < BaseStations.Count; i++)
                        if (BaseStations[i].IsMaster && BaseStations[i].IsConfigured)
                        {
                            master = BaseStations[i];
                            break;
                        }
                    // A slave takes its network credentials from the first configured master, or
                    // else from the device's reported settings.
                    baseStation.Settings.SSID = (master != null) ? master.EssId : e.Settings.SSID;
                    baseStation.Settings.Wifi_password = (master != null) ? master.Password : e.Settings.Wifi_password;
                }

                // Name and nickname both become the serial number from the finder message, and
                // Master_ID becomes the master's serial number.
                baseStation.Settings.Name = _latestFinderMessage.BS_serialnumber;
                baseStation.Settings.Nickname = baseStation.Settings.Name;
                baseStation.Settings.Master_ID = BaseStations.MasterBaseStation.SerialNumber;
                baseStation.Settings.BS_Mode = _latestFinderMessage.BS_Mode;
                // The reply to this request takes the _setSettingsBaseStationState branch above.
                _service.Queue.Enqueue(new Task(null, TaskType.BaseStationSetSettings, new object[] { baseStation.Settings }));
                settings = baseStation.Settings;               
            }
            else
            {
                // A configured station's reply is used as reported.
                settings = e.Settings;
            }

            LogWriter.AddMessage(messageLog);
            BaseStationUpdateSettings(settings);
            ConnectionsUpdate(true);
        }

        /// <summary>
        /// The status is wrapped with the current ConnectedDevice. Outside configuration, the
        /// timestamp is refreshed first, which keeps the timer's loss check from firing.
        /// </summary>
        public void _OnBaseStationStatus(object sender, BaseStationStatusEventArgs e)
        {
            if (!_configuringBaseStationState)
                BaseStationStatusTimestamp = DateTime.Now;
            DeviceUpdateStatus(sender, new DeviceStatusEventArgs(ConnectedDevice, e));
            RuntimeInformationUpdate();
            ConnectionsUpdate(true);
        }

        public void _OnBaseStationTeamlist(object sender, BaseStationTeamlistEventArgs e)
        {
            if (_onBaseStationTeamlist != null)
                _onBaseStationTeamlist(this, e);
        }

        public void _OnBaseStationResponse(object sender, BaseStationResponseEventArgs e)
        {
            if (_onBaseStationResponse != null)
                _onBaseStationResponse(this, e);
        }

        /// <summary>
        /// An error response ends the current discovery, so the timer can try again.
        /// </summary>
        public void _OnBaseStationsErrorResponse(object sender, BaseStationsErrorResponseEventArgs e)
        {
            ClearLatestFinderMessage();
        }

        /// <summary>
        /// Chooses the station for the next connection from a discovery reply. Example: the reply
        /// lists A as Unconfigured and B as Master. If A is unknown or stored as unconfigured, A is
        /// chosen and configuration starts; otherwise B is chosen.
        /// </summary>
        public void _OnBaseStationsFinderResponse(object sender, BaseStationsFinderResponseEventArgs e)
        {
            // Assigning null first ends the discovery-in-progress state, even if no station ends
            // up chosen.
            LatestFinderMessage = null;

            List<string> alreadyExistSerialNumbers = GetExistedSerialNumbers();

            // Once every stored station is configured, only stations already known by serial
            // number are considered; new ones are ignored.
            _finderMessages = isAllConfigured() ? e.FinderMessages.FindAll(message => alreadyExistSerialNumbers.Contains(message.BS_serialnumber))
                : e.FinderMessages;
            Team2.Communication.Interface.BsFinderMessage unconfiguredFinderMessage =
                _finderMessages.Find(message => message.BS_Mode == Team2.Communication.Interface.BsMode.Unconfigured);
            Team2.Communication.Interface.BsFinderMessage configuredFinderMessage =
                _finderMessages.Find(message => message.BS_Mode == Team2.Communication.Interface.BsMode.Master);

            _configuringBaseStationState = unconfiguredFinderMessage != null && (isReallyUnconfigured(unconfiguredFinderMessage.BS_serialnumber));
            // An unconfigured station that is truly unknown or unconfigured takes priority over a
            // master for the next connection.
            LatestFinderMessage = _configuringBaseStationState ? unconfiguredFinderMessage : configuredFinderMessage;
            _state = _configuringBaseStationState ? ManagerState.ConfiguringUnusedBaseStation : ManagerState.ConfiguredBaseStation;

            if (LatestFinderMessage == null)
                ClearLatestFinderMessage();
            else
            {
                // A newly seen serial number is given to a stored station that still lacks one.
                SetBaseStationSerialNumber(LatestFinderMessage.BS_serialnumber);
                
                if (configuredFinderMessage != null)
                    ConnectionsUpdate(true);
            }
        }

        /// <summary>
        /// The first stored station with that serial number decides the result.
        /// </summary>
        private bool isReallyUnconfigured(string serialNumber)
        {
            foreach (IBaseStation baseStation in BaseStations)
                if (baseStation.SerialNumber == serialNumber)
                    return !baseStation.IsConfigured;
            // A serial number not found in storage counts as unconfigured.
            return true;
        }

        /// <summary>
        /// Example: stored stations have serials S1 and empty. Reporting S2 gives S2 to the station
        /// without one; reporting S1 changes nothing.
        /// </summary>
        private void SetBaseStationSerialNumber(string serialNumber)
        {
            List<string> existedSerialNumbers = GetExistedSerialNumbers();
            foreach (IBaseStation baseStation in BaseStations)
                if (String.IsNullOrEmpty(baseStation.SerialNumber) && !existedSerialNumbers.Contains(serialNumber))
                {
                    baseStation.SerialNumber = serialNumber;
                    break;
                }
        }

        /// <summary>
        /// Returns the serial numbers of stored stations that have one, in collection order.
        /// </summary>
        private List<string> GetExistedSerialNumbers()
        {
            List<string> re = new List<string>();
            foreach (IBaseStation baseStation in BaseStations)
                if (!String.IsNullOrEmpty(baseStation.SerialNumber))
                    re.Add(baseStation.SerialNumber);
            return re;
        }
        /// <summary>
        /// An empty collection counts as all configured.
        /// </summary>
        private bool isAllConfigured()
        {
            foreach (IBaseStation baseStation in BaseStations)
                if (!baseStation.IsConfigured)
                    return false;
            return true;
        }

        public void _OnBaseStationStartClient(object sender, CommunicationStateAddressSNExtEventArgs e)
        {
            // A client counts as connected only when it opened with no error code, message or
            // exception; otherwise Connected stays unchanged.
            if ((e.State == System.ServiceModel.CommunicationState.Opened) && (e.ErrorCode == 0) && String.IsNullOrEmpty(e.ErrorMessage) && (e.Exception == null))
            {
                Connected = DeviceType.BaseStation;
                Address = e.Address;
                Serial_number = e.Serial_number;
            }
        }

        public void _OnBaseStationStopClient(object sender, CommunicationStateExceptionEventArgs e)
        {
        }

        /// <summary>
        /// Raises the reset event asynchronously, then clears the finder message.
        /// </summary>
        public void _OnBaseStationReset(object sender, EventArgs e)
        {
            if (_onBaseStationReset != null)
                _onBaseStationReset.InvokeAsync(sender, e);
            ClearLatestFinderMessage();
        }

        #endregion //HandlerFunction baseStations

        #region HandlerFunction dongle
        public void _OnDongleAddress(object sender, AddressEventArgs e)
        {
        }
        public void _OnDongleStartServer(object sender, CommunicationStateExceptionExtAddressEventArgs e)
        {
        }
        public void _OnDongleStopServer(object sender, CommunicationStateExceptionExtEventArgs e)
        {
        }
        #endregion //HandlerFunction dongle

        /// <summary>
        /// Clears only the in-memory message; the cache file keeps its content until the next save.
        /// </summary>
        private void ClearLatestFinderMessage()
        {
            _findingBaseStationMessageState = false;
            _latestFinderMessage = null;
        }

        #endregion //HandlerFunction
        #endregion //Timer
        #endregion
    }
}
