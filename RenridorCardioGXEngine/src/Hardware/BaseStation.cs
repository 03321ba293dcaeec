/*
 * Represents one base station as a stored entity: its network identity, master or slave role, team
 * list, status and settings, read from and written to the SQLite Basestation table. Values come in
 * two ways. DbLoad fills the fields straight from a DataRow. The property setters lock SyncRoot
 * and report changes through Modifying and Modified. The StoredEntity base drives saving through
 * the SQL text and parameter overrides, which are built from the current fields each time they are
 * read. Status and Settings are not part of those statements; together with the stored id they
 * decide ConnectedStatus, and changes are announced through the static ClassInstanceChanged event.
 */
using System;
using System.Data;
using Renridor.CardioGX.Engine.DAL;
using Renridor.CardioGX.Engine.Database;
using Renridor.CardioGX.Engine.Diagnostics;
using System.Data.SQLite;
using System.IO;
using Renridor.Team2.Communication.Interface;

namespace Renridor.CardioGX.Engine.Hardware
{
    internal class BaseStation : StoredEntity, IBaseStation, IBaseStationReadOnly
    {
        #region Static Members
        /// <summary>
        /// A single static delegate shared by all base station instances, so a handler attached
        /// here hears about changes to every instance, not just one.
        /// </summary>
        public static EventHandler<EventArgs<StoredEntityState>> ClassInstanceChanged;
        #endregion

        #region Member variables
        private ulong[] _addresses;
        private bool _isMaster;
        private BasestationStatus _status;
        private string _serialNumber;

        private string _name;
        private string _essId;
        private string _nickName;
        private string _password;
        private int _channel;
        private byte[] _statusFlags;
        /// <summary>
        /// Every setter that changes a field takes this lock, so concurrent writers to the same
        /// station are serialized; the getters read without locking.
        /// </summary>
        private object _syncRoot = new object();
        /// <summary>
        /// Holds two rows of addresses. IsTransmitterInList searches only the second row, index 1.
        /// </summary>
        private ulong[][] _teamList = Common.InitializeArrayUlong(2, 0);
        private BsSettings _settings;
        private string _settingsXml;
        private string _role;
        private bool _isConfigured;
        private Team2.Communication.Interface.Wifi_encryption _encryption;
        #endregion


        public Team2.Communication.Interface.Wifi_encryption Encryption
        {
            get { return _encryption; }
            set { _encryption = value; }
        }

        public object SyncRoot { get { return _syncRoot; } }

        public DeviceType Type
        {
            get { return DeviceType.BaseStation; }
        }

        public bool IsConfigured
        {
            get { return _isConfigured; }
            set
            {
                // Each tracked setter follows the same pattern. It takes SyncRoot and calls
                // Modifying before comparing, even when the value turns out to be equal. Modified
                // is called only when the value actually changes, so assigning the same value
                // again does not report a modification.
                lock (SyncRoot)
                {
                    Modifying();
                    if (!Object.Equals(_isConfigured, value))
                    {
                        _isConfigured = value;
                        Modified();
                    }
                }
            }
        }

        public string Role
        {
            get { return _role; }
            set
            {
                lock (SyncRoot)
                {
                    Modifying();
                    if (!Object.Equals(_role, value))
                    {
                        _role = value;
                        Modified();
                    }
                }
            }
        }

        public string SettingsXml
        {
            get { return _settingsXml; }
            set
            {
                lock (SyncRoot)
                {
                    Modifying();
                    if (!Object.Equals(_settingsXml, value))
                    {
                        _settingsXml = value;
                        Modified();
                    }
                }
            }
        }

        public ulong[] Addresses
        {
            get { return _addresses; }
            set
            {
                lock (SyncRoot)
                {
                    Modifying();
                    // Object.Equals on arrays compares references, so assigning a new array with
                    // the same contents still counts as a change and calls Modified.
                    if (!Object.Equals(_addresses, value))
                    {
                        _addresses = value;
                        Modified();
                    }
                }
            }
        }


        public bool IsMaster
        {
            get
            {
                return _isMaster;
            }
            set
            {
                lock (SyncRoot)
                {
                    Modifying();
                    if (!Object.Equals(_isMaster, value))
                    {
                        _isMaster = value;
                        Modified();
                    }
                }
            }
        }

        public bool HaveSlaves
        {
            get 
            {
                // Only a master can have slaves, so a slave returns false without scanning the
                // station list.
                if (!IsMaster) return false;

                // A slave belongs to this master when it is not a master itself and its EssId
                // equals this station's EssId under the ordinal, case-sensitive string comparison.
                foreach (IBaseStation b in HardwareManager.Instance.BaseStations)
                {
                    if (b.IsMaster == false && b.EssId.Equals(EssId))
                        return true;
                }
                return false;
            }
        }

        public BasestationStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                // This setter does not call Modifying or Modified, unlike the tracked properties.
                // Status changes are therefore stored without going through the modification
                // reporting, and Status is not part of the SQL statements.
                lock (SyncRoot)
                {
                    if (!Common.Equals(_status, value))
                    {
                        _status = value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the connected status
        /// </summary>
        /// <remarks>
        /// ConnectedStatus.Disconnected : 
        /// CardioGX does not know anything about this Basestation
        /// </remarks>
        /// <remarks>
        /// ConnectedStatus.Connecting
        /// CardioGX knows there should be this basestation
        /// CardioGX does not know any more about it
        /// </remarks>
        /// <remarks>
        /// ConnectedStatus.Connected
        /// CardioGX knows there should be this basestation
        /// CardioGX knows the basestation can be reached
        /// </remarks>
        public BaseStationConnectedStatus ConnectedStatus
        {
            get
            {
                // Connected needs five things: a stored id, the master role, and non-null Status,
                // Settings and Addresses. For example, a master loaded from the database with
                // addresses but with no Status received yet falls through to Connecting.
                if (_id.HasValue &&
                    _isMaster &&
                    Status != null && _settings != null && Addresses != null)
                    return BaseStationConnectedStatus.Connected;

                // A slave is always reported as Disconnected here, whatever its other fields hold,
                // because both of the earlier branches require _isMaster.
                if (_id.HasValue &&
                _isMaster)
                    return BaseStationConnectedStatus.Connecting;

                return BaseStationConnectedStatus.Disconnected;
            }
        }

        public string SerialNumber
        {
            get { return _serialNumber; }
            set
            {
                lock (SyncRoot)
                {
                    Modifying();
                    if (!Object.Equals(_serialNumber, value))
                    {
                        _serialNumber = value;
                        Modified();
                    }
                }
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                lock (SyncRoot)
                {
                    Modifying();
                    if (!Object.Equals(_name, value))
                    {
                        _name = value;
                        Modified();
                    }
                }
            }
        }

        public string EssId
        {
            get { return _essId; }
            set
            {
                lock (SyncRoot)
                {
                    Modifying();
                    if (!Object.Equals(_essId, value))
                    {
                        _essId = value;
                        Modified();
                    }
                }
            }
        }

        public string NickName
        {
            get { return _nickName; }
            set
            {
                lock (SyncRoot)
                {
                    Modifying();
                    if (!Object.Equals(_nickName, value))
                    {
                        _nickName = value;
                        Modified();
                    }
                }
            }
        }


        public string Password
        {
            get { return _password; }
            set
            {
                lock (SyncRoot)
                {
                    Modifying();
                    if (!Object.Equals(_password, value))
                    {
                        _password = value;
                        Modified();
                    }
                }
            }
        }

        public int Channel
        {
            get { return _channel; }
            set
            {
                lock (SyncRoot)
                {
                    Modifying();
                    if (!Object.Equals(_channel, value))
                    {
                        _channel = value;
                        Modified();
                    }
                }
            }
        }


        public byte[] StatusFlags
        {
            get { return _statusFlags; }
            set
            {
                lock (SyncRoot)
                {
                    Modifying();
                    // Same reference comparison as Addresses: swapping between null and an empty
                    // array, as TXTeamListsSynchronized does, always counts as a change.
                    if (!Object.Equals(_statusFlags, value))
                    {
                        _statusFlags = value;
                        Modified();
                    }
                }
            }
        }

        public ulong[][] TeamList
        {
            get
            {
                return _teamList;
            }
            set
            {
                lock (SyncRoot)
                {
                    Modifying();
                    // Compared through Common.Equals rather than Object.Equals, unlike the other
                    // array-valued properties.
                    if (!Common.Equals(_teamList, value))
                    {
                        _teamList = value;
                        Modified();
                    }
                }
            }
        }

        public int TeamListOpened { get { return _teamListOpened; } set { _teamListOpened = value; } }
        private int _teamListOpened = 0;

        /// <summary>
        /// Gets / sets whether teamlists are synchronized
        /// </summary>
		// this is a hach: TXTeamListsSynchronized == StatusFlags == null
        public bool TXTeamListsSynchronized { 
			// Synchronized is encoded only by StatusFlags being null; any non-null array,
			// including an empty one, reads as not synchronized.
			get { return StatusFlags == null; } 
			set { 
					// Writing goes through the StatusFlags setter, so a real change is locked and
					// reported. Setting the value it already has does nothing at all, not even
					// Modifying.
					if (this.TXTeamListsSynchronized != value)
					{
						if (value)
							this.StatusFlags = null;
						else
							this.StatusFlags = new byte[0];
					}
				}
        }

        public bool IsTransmitterInList(ulong Address)
        {
            // Linear scan of the second team list row. With TeamList[1] = {5, 9}, asking for 9
            // returns true on the second step, and asking for 7 returns false after both entries.
            for (int I = 0; I < this.TeamList[1].Length; I++)
            {
                if (TeamList[1][I] == Address) return true;
            }
            return false;
        }

        /// <summary>
        /// Determines if this object is already tracked by a Head
        /// </summary>
        public bool IsRegistered
        {
            get
            {
                lock (SyncRoot)
                {
                    // A station counts as registered once it has a database id and has not been
                    // marked Deleted. A newly built station with no id yet is not registered.
                    return ((_id != null) && (this.State != StoredEntityState.Deleted));
                }
            }
        }

        public BsSettings Settings
        {
            get { return _settings; }
            set
            {
                lock (SyncRoot)
                {
                    // Settings is held only in memory: it is neither tracked by Modified nor
                    // written by the SQL statements, unlike SettingsXml, which is saved in the
                    // Settings column.
                    this._settings = value;
                }
            }
        }

        public bool SlaveConnected(string slaveSerial)
        {
            // The log line shows only the first slave's connection status, although the check
            // below accepts a match on either slave serial.
            LogWriter.AddMessage("SlaveConnected: sn=" + slaveSerial + ", Status=" + ((Status != null) ? Status.Slave1_connection_status.ToString() : "null"));

            // True only when a status has been received and the given serial equals one of the two
            // slave serials it reports; a null Status gives false.
            return (Status != null && (Status.serialNbrOfSlave1 == slaveSerial || Status.serialNbrOfSlave2 == slaveSerial));
        }

        protected override void OnClassInstanceChanged(object sender, StoredEntityState modification)
        {
            // Wraps the modification kind in EventArgs and raises the shared static event with the
            // original sender, so listeners can tell which station changed.
            if (ClassInstanceChanged != null)
                ClassInstanceChanged(sender, new EventArgs<StoredEntityState>(modification));
        }

        internal BaseStation(ulong[] deviceAddresses)
        {
            // SetDefaults must run first because it clears _addresses and _name; the assignments
            // after it would be lost if the order were reversed.
            this.SetDefaults();
            this._addresses = deviceAddresses;
            this._name = "New base station";
        }

        /// <summary>
        /// Takes a database id through the base constructor, leaves Addresses null and uses a
        /// placeholder name until DbLoad or the setters fill in real values.
        /// </summary>
        internal BaseStation(int basestationId)
            : base(basestationId)
        {
            this.SetDefaults();
            this._name = "New base station";
        }

        /// <summary>
        /// Resets fields directly, without going through the setters, so no modification is
        /// reported. _channel, _teamList, _role, _isConfigured and _encryption are not touched
        /// here.
        /// </summary>
        protected override void SetDefaults()
        {
            lock (SyncRoot)
            {
                this._addresses = null;
                this._serialNumber = string.Empty;
                this._status = null;
                this._isMaster = true;
                this._statusFlags = null;
                this._name = string.Empty;
                this._essId  = string.Empty;
                this._nickName = string.Empty;
                this._password = string.Empty;
                this._settingsXml = string.Empty;
            }
        }

        protected override void DbLoad(DataRow loadedValues, Renridor.CardioGX.Engine.DAL.SelectCommands.SelectPropertiesEnum properties)
        {
            if (loadedValues == null) throw new ArgumentNullException("loadedValues");
            try
            {
                // The primary key is read as Int64 and stored in the base class's _id, which
                // ConnectedStatus, IsRegistered and the update and delete parameters rely on.
                _id = (Int64)loadedValues[PrimaryKeyName];
                // Device addresses are stored as a binary blob and decoded through a MemoryStream;
                // a database NULL becomes a null array.
                this._addresses = loadedValues.IsNull("DeviceAddresses") ? null : DatabaseTools.LoadDeviceAddresses(new MemoryStream((byte[])loadedValues["DeviceAddresses"]));
                // Master is read as an int, and any nonzero value counts as master.
                this._isMaster = (int)loadedValues["Master"] == 0 ? false : true;
                this._statusFlags = loadedValues.IsNull("StatusFlags") ? null : (byte[])loadedValues["StatusFlags"];
                // Nullable text columns are mapped to string.Empty rather than null, which matches
                // what SetDefaults uses for the same fields.
                this._name = loadedValues.IsNull("Name") ? string.Empty : (string)loadedValues["Name"];
                this._essId = loadedValues.IsNull("EssId") ? string.Empty : (string)loadedValues["EssId"];
                this._nickName = loadedValues.IsNull("NickName") ? string.Empty : (string)loadedValues["NickName"];
                this._password = loadedValues.IsNull("Password") ? string.Empty : (string)loadedValues["Password"];
                this._channel = (Int32)loadedValues["Channel"];
                // A NULL TeamList column gives a null _teamList, not the two-row array that the
                // field starts with.
                this._teamList = loadedValues.IsNull("TeamList") ? null : DatabaseTools.LoadTeamList(new MemoryStream((byte[])loadedValues["TeamList"]));
                this._serialNumber = loadedValues.IsNull("SerialNumber") ? string.Empty : (string)loadedValues["SerialNumber"];
                this._settingsXml = loadedValues.IsNull("Settings") ? string.Empty : (string)loadedValues["Settings"];
                // Convert.ToBoolean accepts the numeric value of the column, where zero is false
                // and any other number is true; a NULL column gives false.
                this._isConfigured = loadedValues.IsNull("IsConfigured") ? false : Convert.ToBoolean(loadedValues["IsConfigured"]);
                this._role = loadedValues.IsNull("Role") ? string.Empty : (string)loadedValues["Role"];
                

                // Loading a row clears the removed flag kept by the base class.
                this._removed = false;

            }
            catch (Exception e)
            {
                // Any failure while reading or casting a column, such as a missing column or an
                // unexpected type, is rethrown as the engine's database exception, with the
                // original kept as the inner exception.
                throw new Team2EngineDatabaseException("Couldn't DbLoad Basestation", e);
            }
        }

        protected override string PrimaryKeyName
        {
            get { return "Basestation_ID"; }
        }

        protected override IDataParameter[] SelectSqlParameters
        {
            get
            {
                return new IDataParameter[]{
                    new SQLiteParameter(PrimaryKeyName, DbType.Int64){Value=this._id}};
            }
        }

        protected override string SelectSql
        {
            // Master, Name and Password are written in square brackets, which SQLite accepts as
            // quoted identifiers; the same quoting is used in the insert and update statements.
            get { return "" +
                "SELECT " +
                "Basestation_ID," +
                "DeviceAddresses," +
                "[Master]," +
                "StatusFlags," +
                "[Name]," +
                "EssId," +
                "NickName," +
                "[Password]," +
                "Channel," +
                "TeamList," +
                "SerialNumber, " +
                "Settings, " +
                "IsConfigured, " +
                "Role " +
                "FROM " +
                "Basestation " +
                "WHERE Basestation_ID = @Basestation_ID" +
                ";" ;}
        }

        protected override System.Data.CommandType SelectCommandType
        {
            get { return CommandType.Text; }
        }

        protected override IDataParameter[] InsertSqlParameters
        {
            get
            {
                // The primary key parameter has no value, and InsertSql does not reference
                // @Basestation_ID, so the insert does not set the id column itself.
                return new SQLiteParameter[]{
                    new SQLiteParameter(PrimaryKeyName, DbType.Int64){IsNullable=true},
                    new SQLiteParameter("DeviceAddresses", DbType.Binary){Value=DatabaseTools.SaveDeviceAddresses(this._addresses)},
                    new SQLiteParameter("Master", DbType.Boolean){Value=this._isMaster},
                    new SQLiteParameter("StatusFlags", DbType.Binary){Value=this._statusFlags},
                    new SQLiteParameter("Name", DbType.String){Value=this._name},
                    new SQLiteParameter("EssId", DbType.String){Value=this._essId},
                    new SQLiteParameter("NickName", DbType.String){Value=this._nickName},
                    new SQLiteParameter("Password", DbType.String){Value=this._password},
                    new SQLiteParameter("Channel", DbType.Int32){Value=this._channel},
                    new SQLiteParameter("TeamList", DbType.Binary){Value=DatabaseTools.SaveTeamList(this._teamList)},
                    new SQLiteParameter("SerialNumber", DbType.String){Value=this._serialNumber},
                    new SQLiteParameter("Settings", DbType.String){Value=this._settingsXml},
                    new SQLiteParameter("IsConfigured", DbType.Int32){Value=this._isConfigured},
                    new SQLiteParameter("Role", DbType.String){Value=this._role}
                    };
            }
        }

        protected override string InsertSql
        {
            get { return "" +
                "INSERT INTO " +
                "Basestation(" +
                    "DeviceAddresses," +
                    "[Master]," +
                    "StatusFlags," +
                    "[Name]," +
                    "EssId," +
                    "NickName," +
                    "[Password]," +
                    "Channel," +
                    "TeamList," +
                    "SerialNumber," +
                    "Settings," +
                    "IsConfigured, " +
                    "Role"+
                ")VALUES(" +
                    "@DeviceAddresses," +
                    "@Master," +
                    "@StatusFlags," +
                    "@Name," +
                    "@EssId," +
                    "@NickName," +
                    "@Password," +
                    "@Channel," +
                    "@TeamList," +
                    "@SerialNumber," +
                    "@Settings," +
                    "@IsConfigured, "+
                    "@Role" +
                ");" ;}
        }

        protected override CommandType InsertCommandType
        {
            get { return CommandType.Text; }
        }

        protected override IDataParameter[] UpdateSqlParameters
        {
            get
            {
                // An update needs a stored id; without one, an exception is thrown before any
                // parameters are built.
                if (_id == null) throw new Team2EngineDatabaseException("Couldn't Update Transmitter", new InvalidOperationException("_id is null"));
                return new SQLiteParameter[]{
                    new SQLiteParameter(PrimaryKeyName, DbType.Int64){Value=_id},
                    new SQLiteParameter("DeviceAddresses", DbType.Binary){Value=DatabaseTools.SaveDeviceAddresses(this._addresses)},
                    new SQLiteParameter("Master", DbType.Boolean){Value=this._isMaster},
                    new SQLiteParameter("StatusFlags", DbType.Binary){Value=this._statusFlags},
                    new SQLiteParameter("Name", DbType.String){Value=this._name},
                    new SQLiteParameter("EssId", DbType.String){Value=this._essId},
                    new SQLiteParameter("NickName", DbType.String){Value=this._nickName},
                    new SQLiteParameter("Password", DbType.String){Value=this._password},
                    new SQLiteParameter("Channel", DbType.Int32){Value=this._channel},
                    new SQLiteParameter("TeamList", DbType.Binary){Value=DatabaseTools.SaveTeamList(this._teamList)},
                    new SQLiteParameter("SerialNumber", DbType.String){Value=this._serialNumber},
                    new SQLiteParameter("Settings", DbType.String){Value=this._settingsXml},
                    new SQLiteParameter("IsConfigured", DbType.Int32){Value=this._isConfigured},
                    new SQLiteParameter("Role", DbType.String){Value=this._role}
                };
            }
        }

        protected override string UpdateSql
        {
            // The tab characters are only spacing inside the SQL text. The WHERE clause matches
            // the row by the Basestation_ID parameter built from _id.
            get { return "" +
                "UPDATE\t" +
                "Basestation " +
                "SET " +
                "DeviceAddresses = @DeviceAddresses," +
                "[Master]\t= @Master," +
                "StatusFlags\t= @StatusFlags," +
                "[Name]\t\t= @Name," +
                "EssId\t\t= @EssId," +
                "NickName\t= @NickName," +
                "[Password]\t= @Password," +
                "Channel\t\t= @Channel," +
                "TeamList\t= @TeamList," +
                "SerialNumber = @SerialNumber, " +
                "Settings = @Settings, " +
                "IsConfigured = @IsConfigured, " +
                "Role = @Role " +
                "WHERE Basestation_ID = @Basestation_ID" +
                ";" ;}
        }

        protected override CommandType UpdateCommandType
        {
            get { return CommandType.Text; }
        }

        protected override IDataParameter[] DeleteSqlParameters
        {
            get
            {
                return new IDataParameter[]{
                    new SQLiteParameter(PrimaryKeyName, DbType.Int64){Value=this._id}};
            }
        }

        protected override string DeleteSql
        {
            get { return "" +
                "DELETE FROM " +
                "Basestation " +
                "WHERE Basestation_ID = @Basestation_ID" +
                ";" ;}
        }

        protected override CommandType DeleteCommandType
        {
            get { return CommandType.Text; }
        }


        protected override IDatastorable[] Components
        {
            get { return null; }
        }

        public override string ToString()
        {
            // The team list is wrapped in a Teamlist to produce its text, while the address array
            // is passed to the formatter as it is.
            return String.Format("BaseStation Id: {0}; DeviceAddress: {1}; Name: {2}; TeamList: {3}", _id, _addresses, _name, new Teamlist(_teamList).ToString());
        }

        public override bool Equals(object obj)
        {
            // Equality is based only on Id, so two instances with the same id are equal even if
            // their other fields differ; any object that is not an IBaseStation is never equal.
            IBaseStation basestation = obj as IBaseStation;
            if (basestation == null)
                return false;

            return object.Equals(this.Id, basestation.Id);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }


        internal static BaseStation ConvertFromStoredEntity(StoredEntity storedEntity)
        {
            // Returns null rather than throwing when the stored entity is not a BaseStation.
            return storedEntity as BaseStation;
        }

        public BaseStationSettingsReceivedAction SettingsBaseReceivedAction
        {
            get { return this._settingsBaseReceivedAction; }
            set { this._settingsBaseReceivedAction = value; }
        }

        private BaseStationSettingsReceivedAction _settingsBaseReceivedAction;

        private void ApplyReceivedSettings()
        {
            // Nothing happens when no settings have been received: no fields change and no session
            // is opened.
            if (this.Settings != null)
            {
                // If this is an existing BaseStation entry, but it's serial number
                // is unknown because the basestation has never been connected to prior to CardioGx
                // starting, then do not apply the new basestation settings. 
                bool onlyApplyStatusAgain = ((!(String.IsNullOrEmpty(this.EssId)) || (String.IsNullOrEmpty(this.SerialNumber))));

                using (IInternalDatastoreSession session = DatabaseManager.Instance.CreateDatastoreSession())
                {
                    // The settings are copied only when EssId is empty and SerialNumber is not.
                    // For example, EssId "" and a serial "A1" make onlyApplyStatusAgain false, so
                    // the fields are filled. A station that already has an EssId skips straight to
                    // the save.
                    if (!onlyApplyStatusAgain)
                    {
                        // A master takes its EssId and Name from the serial number and copies the
                        // channel, nickname and WiFi password from the received settings. Each
                        // assignment goes through a tracked setter, so each change is reported.
                        if (this.IsMaster)
                        {
                            this.Channel = this.Settings.Channel;
                            this.EssId = Defaults.GenerateEssId(this.SerialNumber);
                            this.Name = Defaults.GenerateEssId(this.SerialNumber);
                            this.NickName =
                                this.Settings.Nickname;
                            this.Password = this.Settings.Wifi_password;
                        }
                        else
                        {
                            // A slave gets the channel, Name and nickname, but its EssId and
                            // Password are left as they were.
                            this.Channel = this.Settings.Channel;
                            this.Name = Defaults.GenerateEssId(this.SerialNumber);
                            this.NickName = this.Settings.Nickname;
                            // no possible to get Wifi_password in slave settings, so it is not saved to the database
                        }

                        // The pending action is reset only when the settings were actually
                        // applied; on the other path it keeps its value.
                        this.SettingsBaseReceivedAction = BaseStationSettingsReceivedAction.None;
                    }
                    // The station is saved and committed whenever Settings is present, even when
                    // only the existing values are written back.
                    session.Save(this);
                    session.Commit();
                }
            }
        }
    }
}
