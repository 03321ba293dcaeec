/*
 * Represents one row of the Session table as an entity that fills itself from a DataRow and
 * supplies the SQL text and SQLite parameters to select, insert, update and delete that row by
 * Session_ID. Each property setter calls Modifying first and calls Modified only when the stored
 * value really changes; Name alone rejects bad input before Modifying. Dates travel as text in one
 * fixed format, time spans as tick counts and flags as Int32 columns, so DbLoad, the INSERT and
 * the UPDATE must agree on column names and on these encodings. Recurrence neighbours are kept as
 * nullable ids, and the participant collection is created with this session as its owner and
 * reported as the entity's single component.
 */
using System;
using System.Data;
using System.Data.SQLite;
using Renridor.CardioGX.Engine.DAL.SelectCommands;

namespace Renridor.CardioGX.Engine.DAL
{
	internal class Session : StoredEntity, ISession 
	{
		#region Private members
		/// <summary>
		/// Ids are held as long? to match the Int64 columns DbLoad reads; the public properties
		/// expose them as int?.
		/// </summary>
		private long? _sessionTypeId;
		private bool _sessionFinalized;
		private bool _sessionRunning;
		private string _name;
		private DateTime _date;
		private TimeSpan _startTime;
		private TimeSpan _startTimeReal;
		private TimeSpan _duration;
		private TimeSpan _durationReal;
		private bool _recurrenceEnabled;
		private DateTime _recurUntilDate;
		private SessionRecurType _recurType;
		private bool _highlightInstructor;
		private long? _prevSessionId;
		private long? _nextSessionId;
		private string _location;
		private SessionParticipantCollection _participants;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a new session for a session type that already has an id. No id is passed to the
		/// base constructor, unlike the long constructor below.
		/// </summary>
		internal Session(ISessionType sessionType)
		{
			if (sessionType == null)
				throw new ArgumentNullException("sessionType");
			if (sessionType.Id == null)
				throw new ArgumentException("sessionType's Id is null");

			// The type's id is copied here, so a later change to the sessionType object does not
			// reach this session.
			_sessionTypeId = (long?)sessionType.Id;
			_sessionFinalized = false;
			_sessionRunning = false;
			_name = string.Empty;
			_location = string.Empty;
			// Date fields start at DateTime.MinValue truncated to midnight, and that value is what
			// gets written if nothing replaces it before an insert.
			_date = DateTime.MinValue.Date;
			_startTime = TimeSpan.Zero;
			_startTimeReal = TimeSpan.Zero;
			_duration = TimeSpan.Zero;
			_durationReal = TimeSpan.Zero;
			_recurrenceEnabled = false;
			_recurUntilDate = DateTime.MinValue.Date;
			_recurType = SessionRecurType.Daily;
			_highlightInstructor = false;
			_prevSessionId = null;
			_nextSessionId = null;
			_participants = new SessionParticipantCollection(this);
		}

		/// <summary>
		/// Builds a session that knows only its id. Every other field stays at its default until
		/// DbLoad overwrites it; the type id stays null.
		/// </summary>
		internal Session(long sessionId) : base(sessionId)
		{
			_sessionTypeId = null;
			_sessionFinalized = false;
			_sessionRunning = false;
			_name = string.Empty;
			_date = DateTime.MinValue.Date;
			_startTime = TimeSpan.Zero;
			_startTimeReal = TimeSpan.Zero;
			_duration = TimeSpan.Zero;
			_durationReal = TimeSpan.Zero;
			_recurrenceEnabled = false;
			_recurUntilDate = DateTime.MinValue.Date;
			_recurType = SessionRecurType.Daily;
			_highlightInstructor = false;
			_prevSessionId = null;
			_nextSessionId = null;
			_location = string.Empty;
			_participants = new SessionParticipantCollection(this);
		}

		/// <summary>
		/// Full constructor. The type must have an id and the name must be non-empty, while
		/// location is not checked and may be null. Both dates are truncated to midnight.
		/// </summary>
		internal Session(ISessionType sessionType, string name, DateTime date, TimeSpan startTime, TimeSpan startTimeReal, TimeSpan duration, TimeSpan durationReal, bool recurenceEnabled, DateTime recurUntilDate, SessionRecurType recurType, bool highlightInstructor, string location)
		{
			if (sessionType == null)
				throw new ArgumentNullException("session");
			if (sessionType.Id == null)
				throw new ArgumentException("session's Id is null");
			if (string.IsNullOrEmpty(name))
				throw new ArgumentNullException("name");

			_sessionTypeId = (long?)sessionType.Id;
			_sessionFinalized = false;
			_sessionRunning = false;
			_name = name;
			_date = date.Date;
			_startTime = startTime;
			_startTimeReal = startTimeReal;
			_duration = duration;
			_durationReal = durationReal;
			_recurrenceEnabled = recurenceEnabled;
			_recurUntilDate = recurUntilDate.Date;
			_recurType = recurType;
			_highlightInstructor = highlightInstructor;
			_prevSessionId = null;
			_nextSessionId = null;
			_location = location;
			_participants = new SessionParticipantCollection(this);
		}
		#endregion

		#region Properties
		public int? SessionTypeId
		{
			get
			{
				// Narrows the stored long to int for callers and keeps null as null.
				return (_sessionTypeId == null ? (int?)null : (int)_sessionTypeId);
			}
			set
			{
				// Modifying runs before the comparison, so it is called even when the new value
				// equals the old one.
				Modifying();
				// A change is recognised when the values differ or exactly one side is null. For
				// example, null to 7 or 7 to 8 calls Modified, while 7 to 7 does not.
				if (((long?)value != _sessionTypeId) || ((value == null) != (_sessionTypeId == null)))
				{
					_sessionTypeId = (value == null ? (long?)null : (int)value) ;
					Modified();
				}
			}
		}

		public bool SessionFinalized
		{
			get
			{
				return _sessionFinalized;
			}
			set
			{
				Modifying();
				if (_sessionFinalized != value)
				{
					_sessionFinalized = value;
					Modified();
				}
			}
		}

		public bool SessionRunning
		{
			get
			{
				return _sessionRunning;
			}
			set
			{
				Modifying();
				if (_sessionRunning != value)
				{
					_sessionRunning = value;
					Modified();
				}
			}
		}
		
		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				// The check throws before Modifying, so an empty or null name leaves the entity
				// untouched.
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentNullException("value");
				}
				Modifying();
				// string.Equals here is an ordinal comparison, so a change in letter case alone
				// counts as a change.
				if (!string.Equals(_name, value))
				{
					_name = value;
					Modified();
				}
			}
		}

		public DateTime Date
		{
			get
			{
				return _date;
			}
			set
			{
				Modifying();
				// The comparison uses the truncated value. Setting the same day with a different
				// time of day is therefore no change and does not call Modified.
				if (_date != value.Date)
				{
					_date = value.Date;
					Modified();
				}
			}
		}

		public TimeSpan StartTime
		{
			get
			{
				return _startTime;
			}
			set
			{
				Modifying();
				if (_startTime != value)
				{
					_startTime = value;
					Modified();
				}
			}
		}

		public TimeSpan StartTimeReal
		{
			get
			{
				return _startTimeReal;
			}
			set
			{
				Modifying();
				if (_startTimeReal != value)
				{
					_startTimeReal = value;
					Modified();
				}
			}
		}

		public TimeSpan Duration
		{
			get
			{
				return _duration;
			}
			set
			{
				Modifying();
				if (_duration != value)
				{
					_duration = value;
					Modified();
				}
			}
		}
		
		public TimeSpan DurationReal
		{
			get
			{
				return _durationReal;
			}
			set
			{
				Modifying();
				if (_durationReal != value)
				{
					_durationReal = value;
					Modified();
				}
			}
		}

		public bool RecurrenceEnabled
		{
			get
			{
				return _recurrenceEnabled;
			}
			set
			{
				Modifying();
				if (_recurrenceEnabled != value)
				{
					_recurrenceEnabled = value;
					Modified();
				}
			}
		}

		public DateTime RecurUntilDate
		{
			get
			{
				return _recurUntilDate;
			}
			set
			{
				Modifying();
				if (_recurUntilDate != value.Date)
				{
					_recurUntilDate = value.Date;
					Modified();
				}
			}
		}

		public SessionRecurType RecurType
		{
			get
			{
				return _recurType;
			}
			set
			{
				Modifying();
				if (_recurType != value)
				{
					_recurType = value;
					Modified();
				}
			}
		}

		public bool HighlightInstructor
		{
			get
			{
				return _highlightInstructor;
			}
			set
			{
				Modifying();
				if (_highlightInstructor != value)
				{
					_highlightInstructor = value;
					Modified();
				}
			}
		}
		
		public string Location
		{
			get
			{
				return _location;
			}
			set
			{
				Modifying();
				// Unlike Name, Location accepts null and empty strings.
				if (_location != value)
				{
					_location = value;
					Modified();
				}
			}
		}
		
		public int? PrevSessionId
		{
			get
			{
				return (_prevSessionId == null ? (int?)null : (int)_prevSessionId);
			}
			set
			{
				Modifying();
				if (((long?)value != _prevSessionId) || ((value == null) != (_prevSessionId == null)))
				{
					_prevSessionId = (value == null ? (long?)null : (int)value);
					Modified();
				}
			}
		}
		
		public int? NextSessionId
		{
			get
			{
				return (_nextSessionId == null ? (int?)null : (int)_nextSessionId);
			}
			set
			{
				Modifying();
				if (((long?)value != _nextSessionId) || ((value == null) != (_nextSessionId == null)))
				{
					_nextSessionId = (value == null ? (long?)null : (int)value);
					Modified();
				}
			}
		}
		
		public ISessionParticipantCollection Participants
		{
			get
			{
				return _participants;
			}
		}
		#endregion
		
		#region StoredEntity Members
		/// <summary>
		/// Shared by all Session instances. It is raised only through OnClassInstanceChanged, which
		/// wraps the given state in EventArgs and does nothing when no handler is attached.
		/// </summary>
		public static EventHandler<EventArgs<StoredEntityState>> ClassInstanceChanged;
		protected override void OnClassInstanceChanged(object sender, StoredEntityState modification)
		{
			if (ClassInstanceChanged != null)
			{
				ClassInstanceChanged(sender, new EventArgs<StoredEntityState>(modification));
			}
		}
		#endregion
		
		#region DbEntity Members
		protected override IDatastorable[] Components
		{
			get
			{
				// The participant collection is the only component this entity reports.
				return new IDatastorable[] {_participants};
			}
		}
		
		#region DbLoad
		protected override void DbLoad(DataRow loadedValues, SelectCommands.SelectPropertiesEnum properties)
		{
			if (loadedValues == null)
				throw new ArgumentNullException("loadedValues");

			try
			{
				// Each cast assumes a particular column type: long for ids and ticks, int for
				// flags and the recurrence type, string for dates and names. A different type
				// throws InvalidCastException, which the catch below wraps.
				_id = (long)loadedValues[PrimaryKeyName];
				_sessionTypeId				= (loadedValues.IsNull("SessionType_ID") ? (long?)null : (long)loadedValues["SessionType_ID"]);
				// Any non-zero integer is read as true.
				_sessionFinalized			= ((int)loadedValues["Session_Finalized"] == 0 ? false : true);
				_sessionRunning				= ((int)loadedValues["Session_Running"] == 0 ? false : true);
				_name 						= (string)loadedValues["Session_Name"];
				_location					= (string)loadedValues["Session_Location"];
				// Parsed with the same format that InsertSqlParameters and UpdateSqlParameters
				// write. Text in any other layout throws FormatException.
				_date                       = DateTime.ParseExact((string)loadedValues["Session_Date"], "yyyy-MM-dd HH:mm:ss.fffffff", null);
				// Start times and durations are stored as tick counts; for example 36000000000
				// ticks is one hour.
				_startTime 					= new TimeSpan((long)loadedValues["Session_Start_Time"]);
				_startTimeReal				= new TimeSpan((long)loadedValues["Session_Start_Time_Real"]);
				_duration 					= new TimeSpan((long)loadedValues["Session_Duration"]);
				_durationReal				= new TimeSpan((long)loadedValues["Session_Duration_Real"]);
				_recurrenceEnabled			= ((int)loadedValues["Session_Recurrence_Enabled"] == 0 ? false : true);
				_recurUntilDate             = DateTime.ParseExact((string)loadedValues["Session_Recur_Until_Date"], "yyyy-MM-dd HH:mm:ss.fffffff", null);
				// The integer is cast to the enum without a range check, so an unknown number is
				// kept as an undefined SessionRecurType value.
				_recurType                  = (SessionRecurType)(int)loadedValues["Session_Recur_Type"];
				_highlightInstructor		= ((int)loadedValues["Session_Highlight_Instructor"] == 0 ? false : true);
				// A NULL in either recurrence link column becomes a null id.
				_prevSessionId				= (loadedValues.IsNull("Session_Recur_Prev") ? (long?)null : (long)loadedValues["Session_Recur_Prev"]);
				_nextSessionId				= (loadedValues.IsNull("Session_Recur_Next") ? (long?)null : (long)loadedValues["Session_Recur_Next"]);
			}
			catch (Exception ex)
			{
				// Any failure is rethrown wrapped. Fields assigned before the failing column keep
				// their new values, so the object may be left partly loaded.
				throw new Team2EngineDALException("Can't load Session", ex);
			}
		}
		#endregion DbLoad

		#region SELECT
		protected override string PrimaryKeyName
		{
			get
			{
				return "Session_ID";
			}
		}
		
		protected override IDataParameter[] SelectSqlParameters
		{
			get
			{
				// Selecting by key needs an id; a session created from a session type and not yet
				// given one cannot be selected.
				if (_id == null)
					throw new Team2EngineDALException("Can't select Session. Id is null.");

				IDataParameter[] res = new IDataParameter[1];
				res[0] = new SQLiteParameter(PrimaryKeyName, DbType.Int64);
				res[0].Value = (long)_id;
				return res;
			}
		}

		protected override string SelectSql
		{
			get
			{
				// The placeholder is built from PrimaryKeyName, so it always matches the parameter
				// name produced in SelectSqlParameters.
				return "SELECT Session_ID" +
								",SessionType_ID" +
								", Session_Finalized" +
								", Session_Running" +
								", Session_Name" +
								",Session_Location" +
								",Session_Date" +
								", Session_Start_Time" +
								", Session_Start_Time_Real" +
								", Session_Duration" +
								", Session_Duration_Real" +
								", Session_Recurrence_Enabled" +
								", Session_Recur_Until_Date" +
								", Session_Recur_Type" +
								", Session_Highlight_Instructor" +
								", Session_Recur_Prev" +
								", Session_Recur_Next" +
							" FROM Session " +
							" WHERE Session_ID = @" + PrimaryKeyName + ";";
			}
		}

		protected override CommandType SelectCommandType
		{
			get { return CommandType.Text; }
		}
		#endregion 
		
		#region INSERT
		protected override IDataParameter[] InsertSqlParameters
		{
			get
			{
				// There are 16 parameters, one per column in InsertSql; Session_ID is neither
				// listed as a column nor passed as a parameter.
				SQLiteParameter[] res =  new SQLiteParameter[16];
				int i = 0;
				res[i] = new SQLiteParameter("SessionType_ID", DbType.Int64);
				// The nullable id is assigned as it is, so a null type id reaches the provider as
				// null.
				res[i++].Value = _sessionTypeId;
				res[i] = new SQLiteParameter("Session_Finalized", DbType.Int32);
				res[i++].Value = _sessionFinalized;
				res[i] = new SQLiteParameter("Session_Running", DbType.Int32);
				res[i++].Value = _sessionRunning;
				res[i] = new SQLiteParameter("Session_Name", DbType.String);
				res[i++].Value = _name;
				res[i] = new SQLiteParameter("Session_Location", DbType.String);
				res[i++].Value = _location;
				res[i] = new SQLiteParameter("Session_Date", DbType.String);
				// Dates are written as text in the layout DbLoad parses and the period select
				// commands compare with date().
				res[i++].Value = _date.ToString("yyyy-MM-dd HH:mm:ss.fffffff");
				res[i] = new SQLiteParameter("Session_Start_Time", DbType.Int64);
				// TimeSpans are written as tick counts, the same unit DbLoad passes back to new
				// TimeSpan.
				res[i++].Value = _startTime.Ticks;
				res[i] = new SQLiteParameter("Session_Start_Time_Real", DbType.Int64);
				res[i++].Value = _startTimeReal.Ticks;
				res[i] = new SQLiteParameter("Session_Duration", DbType.Int64);
				res[i++].Value = _duration.Ticks;
				res[i] = new SQLiteParameter("Session_Duration_Real", DbType.Int64);
				res[i++].Value = _durationReal.Ticks;
				res[i] = new SQLiteParameter("Session_Recurrence_Enabled", DbType.Int32);
				// The boolean is converted to 1 or 0 before being bound to the Int32 column.
				res[i++].Value = (_recurrenceEnabled ? 1 : 0);
				res[i] = new SQLiteParameter("Session_Recur_Until_Date", DbType.String);
				res[i++].Value = _recurUntilDate.ToString("yyyy-MM-dd HH:mm:ss.fffffff");
				res[i] = new SQLiteParameter("Session_Recur_Type", DbType.Int32);
				// The enum is bound to an Int32 parameter; DbLoad reverses this with an int cast.
				res[i++].Value = _recurType;
				res[i] = new SQLiteParameter("Session_Highlight_Instructor", DbType.Int32);
				res[i++].Value = (_highlightInstructor ? 1 : 0);
				res[i] = new SQLiteParameter("Session_Recur_Prev", DbType.Int64);
				// Both recurrence links are passed as nullable longs, so a missing neighbour is
				// bound as null.
				res[i++].Value = _prevSessionId;
				res[i] = new SQLiteParameter("Session_Recur_Next", DbType.Int64);
				res[i++].Value = _nextSessionId;
				return res;
			}
		}

		protected override string InsertSql
		{
			get
			{
				return "INSERT INTO Session(" +
								 "SessionType_ID" +
								", Session_Finalized" +
								", Session_Running" +
								", Session_Name" +
								", Session_Location" +
								", Session_Date" +
								", Session_Start_Time" +
								", Session_Start_Time_Real" +
								", Session_Duration" +
								", Session_Duration_Real" +
								", Session_Recurrence_Enabled" +
								", Session_Recur_Until_Date" +
								", Session_Recur_Type" +
								", Session_Highlight_Instructor" +
								", Session_Recur_Prev" +
								", Session_Recur_Next " +
								") VALUES(" +
								"  @SessionType_ID" +
								", @Session_Finalized" +
								", @Session_Running" +
								", @Session_Name" +
								", @Session_Location" +
								", @Session_Date" +
								", @Session_Start_Time" +
								", @Session_Start_Time_Real" +
								", @Session_Duration" +
								", @Session_Duration_Real" +
								", @Session_Recurrence_Enabled" +
								", @Session_Recur_Until_Date" +
								", @Session_Recur_Type" +
								", @Session_Highlight_Instructor" +
								", @Session_Recur_Prev" +
								", @Session_Recur_Next " +
							");";
			}
		}

		protected override CommandType InsertCommandType
		{
			get { return CommandType.Text; }
		}
		#endregion 
		
		#region UPDATE
		protected override IDataParameter[] UpdateSqlParameters
		{
			get
			{
				if (_id == null)
					throw new Team2EngineDatabaseException("Can't update PlannedSession. Id is null.");

				// 17 slots: the key first, then the same 16 values as the insert, in the same
				// order and with the same encodings.
				IDataParameter[] res = new IDataParameter[17];
				int i = 0;
				res[i] = new SQLiteParameter("Session_ID", DbType.Int64); res[i++].Value = (long)_id;
				res[i] = new SQLiteParameter("SessionType_ID", DbType.Int64); res[i++].Value = _sessionTypeId;
				res[i] = new SQLiteParameter("Session_Finalized", DbType.Int32); res[i++].Value = _sessionFinalized;
				res[i] = new SQLiteParameter("Session_Running", DbType.Int32); res[i++].Value = _sessionRunning;
				res[i] = new SQLiteParameter("Session_Name", DbType.String); res[i++].Value = _name;
				res[i] = new SQLiteParameter("Session_Location", DbType.String); res[i++].Value = _location;
				res[i] = new SQLiteParameter("Session_Date", DbType.String); res[i++].Value = _date.ToString("yyyy-MM-dd HH:mm:ss.fffffff");
				res[i] = new SQLiteParameter("Session_Start_Time", DbType.Int64); res[i++].Value = _startTime.Ticks;
				res[i] = new SQLiteParameter("Session_Start_Time_Real", DbType.Int64); res[i++].Value = _startTimeReal.Ticks;
				res[i] = new SQLiteParameter("Session_Duration", DbType.Int64); res[i++].Value = _duration.Ticks;
				res[i] = new SQLiteParameter("Session_Duration_Real", DbType.Int64); res[i++].Value = _durationReal.Ticks;
				res[i] = new SQLiteParameter("Session_Recurrence_Enabled", DbType.Int32); res[i++].Value = _recurrenceEnabled ? 1 : 0;
				res[i] = new SQLiteParameter("Session_Recur_Until_Date", DbType.String); res[i++].Value = _recurUntilDate.ToString("yyyy-MM-dd HH:mm:ss.fffffff");
				res[i] = new SQLiteParameter("Session_Recur_Type", DbType.Int32); res[i++].Value = _recurType;
				res[i] = new SQLiteParameter("Session_Highlight_Instructor", DbType.Int32); res[i++].Value = _highlightInstructor ? 1 : 0;
				res[i] = new SQLiteParameter("Session_Recur_Prev", DbType.Int64); res[i++].Value = _prevSessionId;
				res[i] = new SQLiteParameter("Session_Recur_Next", DbType.Int64); res[i++].Value = _nextSessionId;
				return res;
			}
		}

		protected override string UpdateSql
		{
			get
			{
				// Every column is overwritten from the current fields, whether or not it changed,
				// and the row is matched by Session_ID.
				return "UPDATE	Session " + 
								"SET " +
								"SessionType_ID					= @SessionType_ID" +
								", Session_Finalized			= @Session_Finalized" +
								", Session_Running				= @Session_Running" +
								", Session_Name					= @Session_Name" +
								", Session_Location				= @Session_Location" +
								", Session_Date					= @Session_Date" +
								", Session_Start_Time			= @Session_Start_Time" +
								", Session_Start_Time_Real		= @Session_Start_Time_Real" +
								", Session_Duration				= @Session_Duration" +
								", Session_Duration_Real		= @Session_Duration_Real" +
								", Session_Recurrence_Enabled	= @Session_Recurrence_Enabled" +
								", Session_Recur_Until_Date		= @Session_Recur_Until_Date" +
								", Session_Recur_Type			= @Session_Recur_Type" +
								", Session_Highlight_Instructor	= @Session_Highlight_Instructor" +
								", Session_Recur_Prev			= @Session_Recur_Prev" +
								", Session_Recur_Next			= @Session_Recur_Next " +
							"WHERE Session_ID = @Session_ID;";
			}
		}

		protected override CommandType UpdateCommandType
		{
			get { return CommandType.Text; }
		}
		#endregion
		
		#region DELETE
		protected override IDataParameter[] DeleteSqlParameters
		{
			get
			{
				// Deleting, like updating and selecting, needs an id and throws before any
				// parameter is built when it is null.
				if (_id == null)
					throw new Team2EngineDALException("Can't delete PlannedSession. Id is null.");

				IDataParameter[] res = new IDataParameter[1];
				res[0] = new SQLiteParameter(PrimaryKeyName, DbType.Int64);
				res[0].Value = (long)_id;
				return res;
			}
		}
		
		protected override string DeleteSql
		{
			get
			{
				return "DELETE FROM Session " +
							"WHERE Session_ID = @" + PrimaryKeyName + ";";
			}
		}
		
		protected override CommandType DeleteCommandType
		{
			get { return CommandType.Text; }
		}		
		#endregion
		#endregion
		#region Equals
		/// <summary>
		/// Two sessions that both have no id are equal only when they are the same object.
		/// Otherwise the ids are compared: 5 and 5 are equal, while 5 and null are not, because a
		/// lifted comparison with one null side is false.
		/// </summary>
		public override bool Equals(object obj)
		{
			Session p = obj as Session;
			
			if (p == null)
				return false;
			
			if ((_id == null) && (p._id == null))
				return object.ReferenceEquals(this, p);
			else
				return (_id == p._id);
		}
		
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}                    
		#endregion
	}
}
