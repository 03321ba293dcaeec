/*
 * Represents one transmitter device as a stored entity whose address, friendly name and team list
 * are read from and written to a SQLite Transmitter table through the base class's select, insert,
 * update and delete hooks. Setters for the stored values take the per-instance lock, call
 * Modifying first and call Modified only when the value really changes. Runtime state such as
 * online, charger, battery, status and settings is held in memory only and raises no change
 * notification. Reset clears that runtime state, reapplies defaults and logs the result, while
 * equality matches on both Id and Address.
 */
using System;
using System.Data;
using System.IO;
using Renridor.CardioGX.Engine.DAL;
using Renridor.CardioGX.Engine.DAL.SelectCommands;
using Renridor.CardioGX.Engine.Database;
using Renridor.CardioGX.Engine.Diagnostics;
using Renridor.Team2.Communication.Interface;

namespace Renridor.CardioGX.Engine.Hardware
{
	internal class Transmitter : StoredEntity, ITransmitter, ITransmitterReadOnly
	{
		#region Transmitter Properties

		/// <summary>
		/// Guards every locked setter and ToString for this instance; it is separate from the
		/// collection's lock.
		/// </summary>
		private object _syncRootTransmitter = new object();


		private ulong _address;
		private int _friendlyName;
		private int _circularMemory;
		private int _samplingrate;
		private bool _online;
		private byte[] _userId;
		private DateTime _dateTime;

		private ulong[][] _teamList;
		internal int _teamListUpdatedCount;
		private bool _isReset;
		private bool _isOnline;
		private bool _isInCharger;
		private bool _isInActivationProcess;
		private int _indication_type;
		private int _applySettingsCount;
		private bool _applyingTxSettings;

		private TXStatus _status;
		private MCUSettings _settings;
		private OnlineHeader _onlineHeader;


		private MemoryStatus _memoryStatus = MemoryStatus.Unknown;
		private bool _isBatteryCritical;
		private bool _isBatteryLow;
		private bool _isNoPulse;
		private int _batteryLeftPercent = 100;

		public int TeamListUpdatedCount
		{
			get { return _teamListUpdatedCount; }
			set { _teamListUpdatedCount = value; }
		}
		private bool _isInOnlineSession = true;

		public bool IsInOnlineSession
		{
			get { return _isInOnlineSession; }
			set { _isInOnlineSession = value; }
		}

		/// <summary>
		/// Synchronized means no team list is pending: true exactly when TeamList is null.
		/// </summary>
		public bool TeamListSynchronized
		{
			get { return TeamList == null; }
			set
			{
				if (TeamListSynchronized != value)
				{
					// Setting true drops the list; setting false stores an empty array, which is
					// non-null and so reads as not synchronized.
					if (value)
						TeamList = null;
					else
						TeamList = new ulong[][] { };
				}
			}
		}
		
		#endregion

		

		/// <summary>
		/// Used when loading from the database: the key is passed to the base class before Load
		/// fills the stored columns.
		/// </summary>
		internal Transmitter(int transmitterId):base(transmitterId)
		{
			SetDefaults();
		}

		/// <summary>
		/// Builds a new transmitter with no database key, so IsRegistered stays false until an Id
		/// is assigned.
		/// </summary>
		internal Transmitter(ulong address, int friendlyName)
		{
			SetDefaults();
			_address = address;
			_friendlyName = friendlyName;
		}

		#region Common

		public override string ToString()
		{
			string ret;
			lock (SyncRoot)
			{
				ret = Common.ToString(this, null);
			}
			return ret;
		}

		/// <summary>
		/// Static, so one handler list is shared by all transmitter instances.
		/// </summary>
		public static EventHandler<EventArgs<StoredEntityState>> ClassInstanceChanged;
		protected override void OnClassInstanceChanged(object sender, StoredEntityState modification)
		{
			if (ClassInstanceChanged != null)
				ClassInstanceChanged(sender, new EventArgs<StoredEntityState>(modification));
		}


		public object SyncRoot
		{
			get
			{
				return _syncRootTransmitter;
			}
		}

		public ulong Address
		{
			get
			{
				return _address;
			}
			set
			{
				lock (SyncRoot)
				{
					Modifying();
					// Modifying always runs, but Modified only runs on a real change, so assigning
					// the same address marks nothing as changed.
					if (!object.Equals(_address,value))
					{
						_address = value;
						Modified();
					}
				}
			}
		}

		public int FriendlyName
		{
			get
			{
				return _friendlyName;
			}
			set
			{
				lock (SyncRoot)
				{
					Modifying();
					if (!object.Equals(_friendlyName, value))
					{
						_friendlyName = value;
						Modified();
					}
				}
			}
		}


		public int CircularMemory
		{
			get { return _circularMemory; }
		}

		public int SamplingRate
		{
			get { return _samplingrate; }
		}

		public bool Online
		{
			get { return _online; }
		}

		public byte[] UserId
		{
			get { return _userId; }
		}

		public DateTime DateTime
		{
			get
			{
				return _dateTime;
			}
			set
			{
				lock (SyncRoot)
				{
					// The SQL range check runs before Modifying, so an out-of-range value throws
					// without starting a modification.
					if (!DatabaseTools.CheckSqlDateTime(value))
						throw new ArgumentOutOfRangeException("value", value,
						 string.Format("value must be greater than {0} and less than {1}\n",
						 System.Data.SqlTypes.SqlDateTime.MinValue, System.Data.SqlTypes.SqlDateTime.MaxValue));
					Modifying();
					if (_dateTime != value)
					{
						_dateTime = value;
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
					if (!Common.Equals(_teamList, value))
					{
						_teamList = value;
						Modified();
					}
				}
			}
		}

		public bool IsReset
		{
			get { return _isReset; }
			set
			{
				lock (SyncRoot)
				{
					Modifying();
					if (!object.Equals(_isReset, value))
					{
						_isReset = value;

						Modified();
					}
				}
			}
		}

		/// <summary>
		/// From here on, setters either only lock or do not lock at all, and none call Modifying or
		/// Modified; these values are never persisted.
		/// </summary>
		public bool IsOnline
		{
			get
			{
				return _isOnline;
			}
			set
			{
				lock (SyncRoot)
				{
					_isOnline = value;
				}
			}
		}

		public bool IsInCharger
		{
			get
			{
				return _isInCharger;
			}
			set
			{
				lock (SyncRoot)
				{
					_isInCharger = value;
				}
			}
		}

		public MemoryStatus MemoryStatus
		{
			get { return _memoryStatus; }
			set { _memoryStatus = value; }
		}

		public bool IsBatteryCritical
		{
			get { return _isBatteryCritical; }
			set { _isBatteryCritical = value; }
		}

		public bool IsBatteryLow
		{
			get { return _isBatteryLow; }
			set { _isBatteryLow = value; }
		}

		public bool IsNoPulse
		{
			get { return _isNoPulse; }
			set { _isNoPulse = value; }
		}

		#region ITransmitterReadOnly Members

		public bool IsRegistered
		{
			// Registration depends only on having a database key, not on the address or friendly
			// name.
			get { return this.Id != null; }
		}

		public int BatteryLeftPercent
		{
			get { return _batteryLeftPercent; }
			set { _batteryLeftPercent = value; }
		}

		public bool IsInActivationProcess
		{
			get
			{
				return _isInActivationProcess;
			}
			set
			{
				lock (SyncRoot)
				{
					_isInActivationProcess = value;
				}
			}
		}

		public int Indication_type
		{
			get
			{
				return _indication_type;
			}
			set
			{
				lock (SyncRoot)
				{
					_indication_type = value;
				}
			}
		}

		public int ApplySettingsCount
		{
			get { return _applySettingsCount; }
			set
			{
				lock (SyncRoot)
				{
					_applySettingsCount = value;
				}
			}
		}

		public bool ApplyingTxSettings
		{
			get { return _applyingTxSettings; }
			set
			{
				lock (SyncRoot)
				{
					_applyingTxSettings = value;
				}
			}
		}

		public TXStatus Status
		{
			get { return _status; }
			set
			{
				lock (SyncRoot)
				{
					_status = value;
				}
			}
		}

		public Renridor.Team2.Communication.Interface.MCUSettings Settings
		{
			get
			{
				return _settings;
			}
			set
			{
				lock (SyncRoot)
				{
					_settings = value;
				}
			}
		}

		public OnlineHeader OnlineHeader
		{
			get { return _onlineHeader; }
			set { _onlineHeader = value; }
		}
		#endregion


		/// <summary>
		/// Both Id and Address must match, so two unsaved transmitters with null Ids are equal when
		/// their addresses match.
		/// </summary>
		public override bool Equals(object obj)
		{
			ITransmitter transmitter = obj as ITransmitter;
			return transmitter != null && (Object.Equals(Id, transmitter.Id) && Object.Equals(Address, transmitter.Address));
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		#endregion

		#region Change

		/// <summary>
		/// Inside this class, these private fields are assigned only here. UserId becomes ten zero
		/// bytes, and DateTime is set to the local time of the call.
		/// </summary>
		protected override void SetDefaults()
		{
			this._userId = new byte[10];
			this._dateTime = DateTime.Now;
			this._circularMemory = 1;
			this._online = true;
			this._samplingrate = 0;
		}

		/// <summary>
		/// The base reset runs first, then the runtime fields are cleared. FriendlyName becomes -1,
		/// which is outside the 1-and-up range the collection hands out. Base and local defaults
		/// are reapplied in that order.
		/// </summary>
		internal override void Reset()
		{
			base.Reset();
			_friendlyName = -1;
			_isInActivationProcess = false;
			_indication_type = 0;
			_isInCharger = false;
			base.SetDefaults();
			SetDefaults();
			// ToString takes SyncRoot, so the log line is built from a consistent snapshot.
			LogWriter.AddMessage("TX Reseted: " + ToString());
		}
		#endregion

		#region DAL
		/// <summary>
		/// Only the stored columns are read here; runtime flags keep whatever values they already
		/// had.
		/// </summary>
		protected override void DbLoad(DataRow loadedValues, SelectPropertiesEnum properties)
		{
			if (loadedValues == null)
				throw new ArgumentNullException("loadedValues");

			try
			{
				this._id = (long)loadedValues[PrimaryKeyName];
				// The column is signed 64-bit, so the address keeps its bit pattern through long.
				// For example, an address of 0xFFFFFFFFFFFFFFFF is stored as -1 and reads back as
				// the same ulong.
				_address = (ulong)((long)loadedValues["DeviceAddress"]);
				_friendlyName = (int)loadedValues["FriendlyName"];
				this._teamList = loadedValues.IsNull("TeamList") ? null : DatabaseTools.LoadTeamList(new MemoryStream(
								 (byte[])loadedValues["TeamList"]));
				// An empty stored list is normalized to null, so a loaded transmitter with an
				// empty team list reports TeamListSynchronized as true.
				if (_teamList != null && _teamList.Length == 0)
					_teamList = null;
				_removed = false;
			}
			catch (Exception e)
			{
				// Any cast or parse failure, such as a missing column or a wrong type, is wrapped
				// so callers see a single database exception type.
				throw new Team2EngineDatabaseException("Couldn't DbLoad Transmitter", e);
			}
		}
		#endregion



		protected override string PrimaryKeyName
		{
			get { return "Transmitter_ID"; }
		}

		#region DAL Load
		protected override IDataParameter[] SelectSqlParameters
		{
			get
			{

				// The key parameter is named after PrimaryKeyName, matching the @Transmitter_ID
				// placeholder in SelectSql.
				return new IDataParameter[] 
				{
				   new System.Data.SQLite.SQLiteParameter(PrimaryKeyName,DbType.Int64){Value = _id},
				};
			}
		}

		protected override string SelectSql
		{
			get
			{
				return "SELECT Transmitter_ID," +
														"DeviceAddress," +
														"FriendlyName," +
														"TeamList " +
													"FROM Transmitter " +
													"WHERE " + PrimaryKeyName + " = " + "@" + PrimaryKeyName
													+";";
			}
		}

		protected override CommandType SelectCommandType
		{
			get { return CommandType.Text; }
		}
		#endregion

		#region DAL Save

		protected override IDataParameter[] InsertSqlParameters
		{
			get
			{

				// No key is sent on insert, so the Transmitter_ID value is left to the database.
				return new System.Data.SQLite.SQLiteParameter[] 
				{
				  new System.Data.SQLite.SQLiteParameter("DeviceAddress",DbType.Int64) {Value = (long)_address},
				  new System.Data.SQLite.SQLiteParameter("FriendlyName",DbType.Int32) {Value = _friendlyName},
				  new System.Data.SQLite.SQLiteParameter("TeamList",DbType.Binary) {Value = DatabaseTools.SaveTeamList(_teamList)},
				};
			}
		}

		protected override string InsertSql
		{
			get
			{
				return
				"INSERT INTO " +
				"Transmitter" +
				"(" +
				 "DeviceAddress,FriendlyName,TeamList " +
				")" +
				" VALUES " +
				"(" +
				"@" + "DeviceAddress" + "," + "@" + "FriendlyName" + "," + "@" + "TeamList" +

				" )" +
				";";
			}
		}

		protected override CommandType InsertCommandType
		{
			get { return CommandType.Text; }
		}


		protected override IDataParameter[] UpdateSqlParameters
		{
			get
			{
				// An update without a key cannot target a row, so it fails before any parameters
				// are built.
				if (!_id.HasValue)
					throw new Team2EngineDatabaseException("Couldn't Update Transmitter", new InvalidOperationException("_id is null"));

				return new System.Data.SQLite.SQLiteParameter[] 
				{
				  new System.Data.SQLite.SQLiteParameter(PrimaryKeyName,DbType.Int64) {Value = _id},
				  new System.Data.SQLite.SQLiteParameter("DeviceAddress",DbType.Int64) {Value = (long)_address},
				  new System.Data.SQLite.SQLiteParameter("FriendlyName",DbType.Int32) {Value = _friendlyName},
				  new System.Data.SQLite.SQLiteParameter("TeamList",DbType.Binary) {Value = DatabaseTools.SaveTeamList(_teamList)},
				};
			}
		}

		protected override string UpdateSql
		{
			get
			{
				return
				"UPDATE\t" +
				"Transmitter" +
				" SET " +
				"DeviceAddress" + "\t= " + "@" + "DeviceAddress" + "," +
				"FriendlyName" + "\t= " + "@" + "FriendlyName" + "," +
				"TeamList" + "\t    = " + "@" + "TeamList" +
				" WHERE " + PrimaryKeyName +" = "+"@"+ PrimaryKeyName +
				";";
			}
		}

		protected override CommandType UpdateCommandType
		{
			get { return CommandType.Text; }
		}

		protected override IDataParameter[] DeleteSqlParameters
		{
			get
			{

				return new IDataParameter[] 
				{
				   new System.Data.SQLite.SQLiteParameter(PrimaryKeyName,DbType.Int64){Value = _id},
				};
			}
		}

		protected override string DeleteSql
		{
			get
			{
				return "DELETE\t" +
													"FROM " +
														"Transmitter " +
													"WHERE " +
														PrimaryKeyName + " = " + "@" + PrimaryKeyName
													+ ";";
			}
		}

		protected override CommandType DeleteCommandType
		{
			get { return CommandType.Text; }
		}

		/// <summary>
		/// Null means the transmitter has no child entities to load or save with it.
		/// </summary>
		protected override IDatastorable[] Components
		{
			get { return null; }
		}
		#endregion

		internal static Transmitter ConvertFromStoredEntity(StoredEntity storedEntity)
		{
			// Returns null when the entity is not a Transmitter instead of throwing.
			return storedEntity as Transmitter;
		}

		
	}
}
