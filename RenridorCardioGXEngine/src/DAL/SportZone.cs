using System;
using System.Data;
using System.Data.SQLite;
using System.Drawing;


namespace Renridor.CardioGX.Engine.DAL
{
	/// <summary>
	/// Persisted heart-rate zone of one session type. Every constructor requires a session, so
	/// UpperLimitMax can always read the session's zone scheme.
	/// </summary>
	internal class SportZone : StoredEntity, ISportZone
	{
		#region Properties

		/// <summary>
		///     Max value of upper anaerobic threshold.
		/// </summary>
		protected const int MAX_ANAEROBIC_THRESHOLD = 130;

		/// <summary>
		///     Max value of percent.
		/// </summary>
		protected const int MAX_HR_THRESHOLD = 100;

		/// <summary>
		///     Reference to session instance for the sportzone.
		/// </summary>
		private readonly ISessionType _session;

		/// <summary>
		///     Name of the zone
		/// </summary>
		protected string _name;

		/// <summary>
		///     Colour of the zone
		/// </summary>
		protected Color _color;

		/// <summary>
		///     Value of limit type of upper threshold
		/// </summary>
		protected SportZoneValueType _upperHRLimitType;

		/// <summary>
		///     Value of limit type of lower threshold
		/// </summary>
		protected SportZoneValueType _lowerHRLimitType;

		/// <summary>
		///     Lower threshold limit which is handled depending on limit type.
		///     Int value is '%' or HR value if SportZoneValueType is Percent or HRMax.
		/// </summary>
		protected int _lowerHRLimitValue;

		/// <summary>
		///     Upper threshold limit which is handled depending on limit type.
		///     Int value is '%' or HR value if SportZoneValueType is Percent or HRMax.
		/// </summary>
		protected int _upperHRLimitValue;

		/// <summary>
		///     The order of the sport zone.
		/// </summary>
		private int _orderIndex;

		/// <summary>
		///     Color, SportZone properties are in use.
		/// </summary>
		private bool _inUse;

		#endregion

		#region Events

		/// <summary>
		///     Event rised when a StoredEntity instance changed.
		/// </summary>
		public static EventHandler<EventArgs<StoredEntityState>> ClassInstanceChanged;

		#endregion

		/// <summary>
		///     Rises ClassInstanceChanged event.
		/// </summary>
		/// <param name="sender">Sender of the event.</param>
		/// <param name="modification">
		///     <see cref="StoredEntityState" /> of the changed instance of
		///     <see cref="StoredEntity" />.
		/// </param>
		protected override void OnClassInstanceChanged(object sender, StoredEntityState modification)
		{
			// No handler attached means the change is dropped; the event is static, so every
			// subscriber hears about every SportZone instance.
			if (ClassInstanceChanged != null)
			{
				ClassInstanceChanged(sender, new EventArgs<StoredEntityState>(modification));
			}
		}

		#region Constructors

		/// <summary>
		/// Make sure all the value types are being initialized.
		/// Different constructors will initialize different members too.
		/// </summary>
		protected override void SetDefaults()
		{
			// Both limit types start as Percent, so the 0–UpperLimitMax range check applies to
			// limits set before either type is changed.
			_name = string.Empty;
			_color = Color.Empty;
			_upperHRLimitType = SportZoneValueType.Percent;
			_lowerHRLimitType = SportZoneValueType.Percent;
			_upperHRLimitValue = 0;
			_lowerHRLimitValue = 0;
			// A new zone counts as in use unless a caller or a stored row says otherwise.
			_inUse = true;
			_orderIndex = 0;
		}

		/// <summary>
		/// Cannot create empty (new) instance with NULL in SessionType.
		/// </summary>
		/// <param name="sessionType"></param>
		internal SportZone(ISessionType sessionType)
		{
			// The session must be checked before SetDefaults and anything else, because
			// UpperLimitMax dereferences it without a null check.
			if (sessionType == null) throw new ArgumentNullException("sessionType", "Can't create SportZone");
			_session = sessionType;
			SetDefaults();
		}

		/// <summary>
		/// We can create proxy instance from the database id.
		/// </summary>
		/// <param name="session">SessionType instance.</param>
		/// <param name="sportZoneId">SportZone Id from the database.</param>
		public SportZone(ISessionType session, long sportZoneId)
			: base(sportZoneId)
		{
			if (session == null) throw new ArgumentNullException("session", "Can't create SportZone");
			_session = session;

			// This proxy knows only its id; every other field stays at its default until DbLoad
			// fills it.
			SetDefaults();
		}

		#region  Properties
		public bool IsAnaerobicThreshold { get; set; }
		#endregion

		/// <summary>
		/// Create SportZone instance from all intended fields.
		/// </summary>
		/// <param name="session">Required instance of SessionType.</param>
		/// <param name="name">Sport zone name.</param>
		/// <param name="color">Sport zone color.</param>
		/// <param name="upperLimitType">Upper limit type.</param>
		/// <param name="upperLimitValue">Upper limit value.</param>
		/// <param name="lowerLimitType">Lower limitType.</param>
		/// <param name="lowerLimitValue">Lower limit value.</param>
		internal SportZone(ISessionType session,
			string name,
			Color color,
			SportZoneValueType upperLimitType,
			int upperLimitValue,
			SportZoneValueType lowerLimitType,
			int lowerLimitValue)
		{
			if (session == null) throw new ArgumentNullException("session", "Can't create SportZone");
			_session = session;
			// SetDefaults runs first so that fields not given here, such as the order index, still
			// get defined values; the assignments below then override it.
			SetDefaults();

			_name = name;
			_color = color;
			_lowerHRLimitType = lowerLimitType;
			_upperHRLimitType = upperLimitType;
			_lowerHRLimitValue = lowerLimitValue;
			_upperHRLimitValue = upperLimitValue;
			_inUse = true;
		}
		#endregion

		#region Public properties
		/// <summary>
		/// Returns the session instance this sport zone belongs to.
		/// </summary>
		public ISessionType Session
		{
			get { return _session; }
		}

		public string Name
		{
			get
			{
				return _name;
			}

			set
			{
				Modifying();
				// The change is raised only when the value really differs, so setting the same
				// name leaves the entity unmodified.
				if (!string.Equals(_name, value))
				{
					_name = value;
					Modified();
				}
			}
		}

		public Color Color
		{
			get
			{
				return _color;
			}

			set
			{
				Modifying();
				if (!_color.Equals(value))
				{
					_color = value;
					Modified();
				}
			}
		}

		public SportZoneValueType LowerLimitType
		{
			get
			{
				return _lowerHRLimitType;
			}
			set
			{
				Modifying();
				if (!_lowerHRLimitType.Equals(value))
				{
					_lowerHRLimitType = value;
					Modified();
				}
			}
		}

		public int LowerLimit
		{
			get
			{
				return _lowerHRLimitValue;
			}

			set
			{
				// Modifying runs before validation, so an out-of-range value still calls it even
				// though the setter then throws.
				Modifying();
				// The upper bound is checked only for Percent limits; for a heart-rate value only
				// negatives are refused. For example, under the anaerobic-threshold scheme a
				// Percent value of 120 is accepted, while under any other scheme it throws.
				if (value < 0 || (_lowerHRLimitType == SportZoneValueType.Percent && value > UpperLimitMax))
				{
					throw new Team2EngineException("Can't set SportZone's LowerLimit", new ArgumentOutOfRangeException("LowerLimit"));
				}
				if (_lowerHRLimitValue != value)
				{
					_lowerHRLimitValue = value;
					Modified();
				}
			}
		}

		public SportZoneValueType UpperLimitType
		{
			get
			{
				return _upperHRLimitType;
			}
			// Changing the type does not recheck the stored value, so a value accepted as a heart
			// rate can remain above UpperLimitMax after switching to Percent.
			set
			{
				Modifying();
				if (!_upperHRLimitType.Equals(value))
				{
					_upperHRLimitType = value;
					Modified();
				}
			}
		}

		public int UpperLimitMax
		{
			get
			{
				// Reads the session's current scheme on every call, so the maximum follows later
				// changes to the session: 130 for the anaerobic-threshold scheme, 100 otherwise.
				if (_session.IntensityZonesType == SportZonesType.AnaerobicThreshold)
				{
					return MAX_ANAEROBIC_THRESHOLD;
				}
				return MAX_HR_THRESHOLD;
			}
		}

		public int UpperLimit
		{
			get
			{
				return _upperHRLimitValue;
			}
			set
			{
				Modifying();
				// Same rule as LowerLimit, checked against the upper limit's own type. Nothing
				// here makes the upper limit larger than the lower one.
				if (value < 0 || (_upperHRLimitType == SportZoneValueType.Percent && value > UpperLimitMax))
				{
					throw new Team2EngineException("Can't set SportZone's UpperLimit", new ArgumentOutOfRangeException("UpperLimit"));
				}
				if (_upperHRLimitValue != value)
				{
					_upperHRLimitValue = value;
					Modified();
				}
			}
		}

		public int OrderIndex
		{
			get
			{
				return _orderIndex;
			}
			set
			{
				Modifying();
				if (!_orderIndex.Equals(value))
				{
					_orderIndex = value;
					Modified();
				}
			}
		}

		public bool InUse
		{
			get
			{
				return _inUse;
			}
			set
			{
				Modifying();
				if (!_inUse.Equals(value))
				{
					_inUse = value;
					Modified();
				}
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// The method overrides to be able to check for proxy instances. Case: this instance is a proxy instance and the parameter is a valid one.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(Object obj)
		{
			if (base.Equals(obj) == false)
			{
				return false;
			}
			// Cast to SportZone instance
			SportZone sportZone = obj as SportZone;
			if (sportZone == null)
			{
				return false;
			}
			// Two unsaved instances without ids are equal only when they are the same object. This
			// keeps separate new zones from matching each other.
			if (!_id.HasValue && !sportZone._id.HasValue)
			{
				return ReferenceEquals(this, sportZone);
			}
			// Check the equality of the ids of the instance
			return _id == sportZone._id;
		}

		/// <summary>
		/// Delegates to the base so the hash stays consistent with base.Equals, which Equals
		/// requires to succeed first.
		/// </summary>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		protected override void DbLoad(DataRow loadedValues, SelectCommands.SelectPropertiesEnum properties)
		{
			if (loadedValues == null) throw new ArgumentNullException("loadedValues");
			try
			{
				//INITIALIZE THE MODEL INSTANCE USING THE DATATABLE INSTANCE
				// PRIMARY KEY
				_id = (long)loadedValues[PrimaryKeyName];
				// The direct casts require the columns to be non-null and stored in these exact
				// types. Any mismatch is wrapped below as a DAL exception.
				_orderIndex = (int)loadedValues["Order_Index"];
				_name = (string)loadedValues["SportZone_Name"];
				// The colour is stored in Win32 format, matching ColorTranslator.ToWin32 in the
				// insert and update parameters.
				_color = ColorTranslator.FromWin32((Int32)loadedValues["SportZone_Colour"]);
				_upperHRLimitType = (SportZoneValueType)((Int32)loadedValues["Upper_Limit_Type"]);
				// A NULL limit loads as 0, the same value SetDefaults uses.
				_upperHRLimitValue = loadedValues.IsNull("Upper_Limit") ? 0 : (Int32)loadedValues["Upper_Limit"];
				_lowerHRLimitType = (SportZoneValueType)((Int32)loadedValues["Lower_Limit_Type"]);
				_lowerHRLimitValue = loadedValues.IsNull("Lower_Limit") ? 0 : (Int32)loadedValues["Lower_Limit"];
				// Any non-zero value means in use; saving writes 1 or 0.
				_inUse = ((Int32)loadedValues["SportZone_In_Use"] == 0) ? false : true;
			}
			catch (Exception ex)
			{
				throw new Team2EngineDALException("Can't DbLoad SportZone", ex);
			}
		}
		#endregion

		#region EntityModel

		/// <summary>
		/// Name of primary key in source Table.
		/// </summary>
		protected override string PrimaryKeyName
		{
			get { return "SportZone_ID"; }
		}

		/// <summary>
		/// Parameters for database select.
		/// </summary>
		protected override IDataParameter[] SelectSqlParameters
		{
			get
			{
				// Selecting needs a database id, so a zone that was never saved cannot be
				// reloaded.
				if (_id.HasValue == false)
					throw new Team2EngineDALException("Can't select SportZone. Id is null.");
				var parameters = new IDataParameter[]{
					new SQLiteParameter(PrimaryKeyName,DbType.Int64)
					{
					  Value = _id.Value
					}
					  };
				return parameters;
			}
		}
		/// <summary>
		/// SQL query or stored procedure is used when building Select command.
		/// </summary>
		protected override string SelectSql
		{
			get { return "SELECT SportZone_ID,SessionType_ID,Order_Index,SportZone_Name,SportZone_Colour,Upper_Limit_Type,Upper_Limit,Lower_Limit_Type,Lower_Limit,SportZone_In_Use FROM SportZone WHERE SportZone_ID = @SportZone_ID;"; }
		}

		/// <summary>
		/// Type of database command to be used when building Select command.
		/// </summary>
		protected override CommandType SelectCommandType
		{
			get { return CommandType.Text; }
		}

		/// <summary>
		/// Parameters collection for Insert command.
		/// </summary>
		protected override IDataParameter[] InsertSqlParameters
		{
			get
			{
				// A zone can be inserted only after its session type has been saved and has an id
				// to use as the foreign key.
				if (_session == null || _session.Id == null)
				{
					throw new Team2EngineDatabaseException("Can't insert SportZone. Session is null or doesn't have an id.");
				}
				var parameters = new IDataParameter[] {
                       new SQLiteParameter("SessionType_ID" , DbType.Int64)
                       {
                           // Enum-typed limit values are passed as the enum and stored through
                           // DbType.Int32. DbLoad casts them back from Int32.
                           Value = _session.Id.Value
                       },
                       new SQLiteParameter("SportZone_Name" , DbType.String)
                       {
                           Value = _name
                       },
                       new SQLiteParameter("SportZone_Colour" , DbType.Int32)
                       {
                           Value = ColorTranslator.ToWin32(_color)
                       },
                       new SQLiteParameter("Upper_Limit_Type" , DbType.Int32)
                       {
                           Value = _upperHRLimitType
                       },
                       new SQLiteParameter("Upper_Limit", DbType.Int32)
                       {
                           Value = _upperHRLimitValue
                       },
                       new SQLiteParameter("Lower_Limit_Type" , DbType.Int32)
                       {
                           Value = _lowerHRLimitType
                       },
                       new SQLiteParameter("Lower_Limit" , DbType.Int32)
                       {
                           Value = _lowerHRLimitValue
                       },
                       new SQLiteParameter("SportZone_In_Use" , DbType.Int32)
                       {
                           Value = _inUse?1:0
                       },
                       new SQLiteParameter("Order_Index" , DbType.Int32)
                       {
                           Value = _orderIndex
                       }
                   };
				return parameters;
			}
		}

		/// <summary>
		/// SQL command/query or stored procedure is used when building Insert command.
		/// </summary>
		protected override string InsertSql
		{
			get
			{
				return "INSERT INTO SportZone(SessionType_ID,Order_Index,SportZone_Name,SportZone_Colour,Upper_Limit_Type,Upper_Limit,Lower_Limit_Type,Lower_Limit,SportZone_In_Use) VALUES(@SessionType_ID,@Order_Index,@SportZone_Name,@SportZone_Colour,@Upper_Limit_Type,@Upper_Limit,@Lower_Limit_Type,@Lower_Limit,@SportZone_In_Use);";
			}
		}

		/// <summary>
		/// Command type (CommandType.Text or CommandType.StoredProcedure) for CLR's Insert command.
		/// </summary>
		protected override CommandType InsertCommandType
		{
			get { return CommandType.Text; }
		}

		/// <summary>
		/// Parameters collection for Update command.
		/// </summary>
		protected override IDataParameter[] UpdateSqlParameters
		{
			get
			{
				// Updating requires both this row's id and the owning session's id, so the zone
				// can be moved to the current session.
				if (_id.HasValue == false)
					throw new Team2EngineDALException("Can't update SportZone. Id is null.");
				if (_session == null || _session.Id == null)
				{
					throw new Team2EngineDALException("Can't update SportZone. Session is null or doesn't have an id.");
				}
				var parameters = new IDataParameter[]{
                       new SQLiteParameter(PrimaryKeyName,DbType.Int64)
                       {
                           Value = _id.Value
                       },
                       new SQLiteParameter("SessionType_ID" , DbType.Int64)
                       {
                           Value = _session.Id
                       },
                       new SQLiteParameter("SportZone_Name" , DbType.String)
                       {
                           Value = _name
                       },
                       new SQLiteParameter("SportZone_Colour" , DbType.Int32)
                       {
                           Value = ColorTranslator.ToWin32(_color)
                       },
                       new SQLiteParameter("Upper_Limit_Type" , DbType.Int32)
                       {
                           Value = _upperHRLimitType
                       },
                       new SQLiteParameter("Upper_Limit", DbType.Int32)
                       {
                           Value = _upperHRLimitValue
                       },
                       new SQLiteParameter("Lower_Limit_Type" , DbType.Int32)
                       {
                           Value = _lowerHRLimitType
                       },
                       new SQLiteParameter("Lower_Limit" , DbType.Int32)
                       {
                           Value = _lowerHRLimitValue
                       },
                       new SQLiteParameter("SportZone_In_Use" , DbType.Int32)
                       {
                           Value = _inUse?1:0
                       },
                        new SQLiteParameter("Order_Index" , DbType.Int32)
                       {
                           Value = _orderIndex
                       }
					};
				return parameters;
			}
		}

		/// <summary>
		/// SQL command/query or stored procedure is used when building Update command.
		/// </summary>
		protected override string UpdateSql
		{
			get
			{
				return "UPDATE SportZone SET SessionType_ID = @SessionType_ID,SportZone_Name = @SportZone_Name,Order_Index = @Order_Index,SportZone_Colour = @SportZone_Colour,Upper_Limit = @Upper_Limit,Upper_Limit_Type = @Upper_Limit_Type,Lower_Limit = @Lower_Limit,Lower_Limit_Type = @Lower_Limit_Type,SportZone_In_Use = @SportZone_In_Use WHERE SportZone.SportZone_ID = @SportZone_ID;";
			}
		}

		/// <summary>
		/// Command type (CommandType.Text or CommandType.StoredProcedure) for CLR's Update command.
		/// </summary>
		protected override CommandType UpdateCommandType
		{
			get { return CommandType.Text; }
		}

		/// <summary>
		/// Parameters collection for Delete command.
		/// </summary>
		protected override IDataParameter[] DeleteSqlParameters
		{
			get
			{
				if (_id.HasValue == false)
					throw new Team2EngineDALException("Can't delete SportZone. Id is null.");

				return new IDataParameter[]{
						new SQLiteParameter(PrimaryKeyName,DbType.Int64)
						{
						   Value = _id.Value
						}
				  };
			}
		}

		/// <summary>
		/// SQL command/query or stored procedure is used when building Delete command.
		/// </summary>
		protected override string DeleteSql
		{
			get { return "DELETE FROM SportZone WHERE SportZone_ID = @SportZone_ID;"; }
		}

		/// <summary>
		/// Command type (CommandType.Text or CommandType.StoredProcedure) for CLR's Delete command.
		/// </summary>
		protected override CommandType DeleteCommandType
		{
			get { return CommandType.Text; }
		}

		/// <summary>
		/// Collection of IStoreables property is some description instance.
		/// </summary>
		protected override IDatastorable[] Components
		{
			// A sport zone has no child entities to store along with it.
			get { return null; }
		}
		#endregion

		#region StoredEntityBase Realization

		/// <summary>
		/// Convert StoredEntity instance to SportZone instance.
		/// </summary>
		/// <param name="storedEntity"></param>
		/// <returns></returns>
		internal static SportZone ConvertFromStoredEntity(StoredEntity storedEntity)
		{
			// Returns null when the entity is not a SportZone, rather than throwing.
			return storedEntity as SportZone;
		}
		#endregion
	}
}
