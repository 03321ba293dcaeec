/*
 * Holds one exerciser's heart-rate statistics for one session and maps them onto a row of the
 * SessionParticipants table. The row is identified by the pair of session id and exerciser id, not
 * by a single key column. One constructor builds the values from a participant and already
 * computed figures; the other makes a zeroed placeholder that DbLoad fills from a selected row.
 * Saving runs an UPDATE for both insert and update, so the participant row must already exist, and
 * delete has no SQL.
 */
using System;
using System.Data;
using System.Data.SQLite;
using Renridor.CardioGX.Engine.Database;

namespace Renridor.CardioGX.Engine.DAL
{
	internal class SessionParticipantStatistics:StoredEntity,ISessionParticipantStatistics
	{
		/// <summary>
		/// Together with _exerciserId this pair locates the row; both are bound as values to write
		/// and as the WHERE condition.
		/// </summary>
		private long _sessionId;
		private long _exerciserId;
		/// <summary>
		/// Time spent in each of up to five sport zones; entry i is saved to column
		/// Statistics_Sport_Zone_Time_i as ticks.
		/// </summary>
		private TimeSpan[] _timeInSportZones;
		private int _maxHR;
		private int _avgHR;
		private double _kCal;
		private double _tLoad;
		/// <summary>
		/// Heart-rate samples, turned into a blob by DatabaseTools.SaveHRData on save and read back
		/// with LoadHRData; an empty array stands for no data.
		/// </summary>
		private short[] _hr1Data;
		private int _exerciserHRMax;
		private int _exerciserAnaerobicThreshold;
		private TimeSpan _totalTime;
		private int _feedback;

		/// <summary>
		/// Keeps the caller's arrays by reference, so later in-place edits to them change this
		/// object without Modified being called.
		/// </summary>
		internal SessionParticipantStatistics( ISessionParticipant participant, int exerciserHRMax, int exerciserAnaerobicThr, short[] hr1Data, int maxHR, int avgHR, double kCal, double tLoad, TimeSpan[] timeInSportZones, TimeSpan totalTime, int feedback )
		{
			if( participant == null )
				throw new ArgumentNullException( "participant" );

			if( timeInSportZones == null )
				throw new ArgumentNullException( "value" );

			// Only more than five entries is rejected here, so a shorter array is accepted; the
			// zones it lacks are saved as zero by UpdateSqlParameters.
			if( timeInSportZones.Length > 5 )
				throw new ArgumentException( "Incorrect array lenght", "timeInSportZones" );

			if( hr1Data == null )
				throw new ArgumentNullException( "hr1Data" );

			_sessionId = participant.SessionId;
			_exerciserId = participant.ExerciserId;
			_exerciserHRMax = exerciserHRMax;
			_exerciserAnaerobicThreshold = exerciserAnaerobicThr;
			_maxHR =  maxHR;
			_avgHR = avgHR;
			_kCal = kCal;
			_tLoad = tLoad;
			_timeInSportZones = timeInSportZones;
			_totalTime = totalTime;
			_hr1Data = hr1Data;
			_feedback = feedback;
		}

		/// <summary>
		/// Placeholder for loading: base id -1, every figure zero, five empty zone times and no
		/// heart-rate samples, all overwritten by DbLoad.
		/// </summary>
		internal SessionParticipantStatistics( long sessionId, long exerciserId ):base( -1 )
		{
			_sessionId = sessionId;
			_exerciserId = exerciserId;
			_exerciserHRMax = 0;
			_exerciserAnaerobicThreshold = 0;
			_maxHR = 0;
			_avgHR = 0;
			_kCal = 0;
			_tLoad = 0;
			_timeInSportZones = new TimeSpan[5];
			_totalTime = TimeSpan.Zero;
			_hr1Data = new short[0];
			_feedback = 0;
		}

		#region ISessionParticipantStatistics Members

		public int SessionId
		{
			get
			{
				return ( int )_sessionId;
			}
		}

		public int ExerciserId
		{
			get
			{
				return ( int )_exerciserId;
			}
		}

		public TimeSpan[] TimeInSportZones
		{
			get
			{
				return _timeInSportZones;
			}
			set
			{
				if( value == null )
				{
					throw new ArgumentNullException( "value" );
				}
				// The new array must keep the current length, which is five after DbLoad or the id
				// constructor but may be shorter when set by the full constructor.
				if( value.Length != _timeInSportZones.Length  )
				{
					throw new ArgumentException( "Incorrect array lenght", "value" );
				}
				// Modifying runs on every set that passes the checks, before the comparison; the
				// comparison is by reference, so assigning the same array back after editing it in
				// place does not call Modified.
				Modifying();
				if( _timeInSportZones != value )
				{
					_timeInSportZones = value;
					Modified();
				}
			}
		}
		public int MaxHR
		{
			get
			{
				return _maxHR;
			}
			set
			{
				// Same pattern as the other setters: Modifying always, Modified only when the new
				// value differs from the stored one.
				Modifying();
				if( _maxHR != value )
				{
					_maxHR = value;
					Modified();
				}
			}
		}
		public int ExerciserHRMax
		{
			get
			{
				return _exerciserHRMax;
			}
			set
			{
				Modifying();
				if( _exerciserHRMax != value )
				{
					_exerciserHRMax = value;
					Modified();
				}
			}
		}
		public int ExerciserAnaerobicThreshold
		{
			get
			{
				return _exerciserAnaerobicThreshold;
			}
			set
			{
				Modifying();
				if( _exerciserAnaerobicThreshold != value )
				{
					_exerciserAnaerobicThreshold = value;
					Modified();
				}
			}
		}
		public int AvgHR
		{
			get
			{
				return _avgHR;
			}
			set
			{
				Modifying();
				if( _avgHR != value )
				{
					_avgHR = value;
					Modified();
				}
			}
		}
		public double KCal
		{
			get
			{
				return _kCal;
			}
			set
			{
				Modifying();
				if( _kCal != value )
				{
					_kCal = value;
					Modified();
				}
			}
		}
		public double TLoad
		{
			get
			{
				return _tLoad;
			}
			set
			{
				Modifying();
				if( _tLoad != value )
				{
					_tLoad = value;
					Modified();
				}
			}
		}
		public TimeSpan TotalTime
		{
			get
			{
				return _totalTime;
			}
			set
			{
				Modifying();
				if( _totalTime != value )
				{
					_totalTime = value;
					Modified();
				}
			}
		}
		public short[] HR1Data
		{
			get
			{
				return _hr1Data;
			}
			set
			{
				Modifying();
				// This setter has no null or length check; the comparison is by reference, as for
				// the zone array.
				if( _hr1Data != value )
				{
					_hr1Data = value;
					Modified();
				}
			}
		}
		public int Feedback
		{
			get
			{
				return _feedback;
			}
			set
			{
				Modifying();
				if( _feedback != value )
				{
					_feedback = value;
					Modified();
				}
			}
		}
		#endregion

		#region classinstance
		/// <summary>
		/// Static, so one handler list is shared by every instance; OnClassInstanceChanged wraps
		/// the state in EventArgs and raises it with the given sender.
		/// </summary>
		public static EventHandler<EventArgs<StoredEntityState>> ClassInstanceChanged;

		protected override void OnClassInstanceChanged( object sender, StoredEntityState modification )
		{
			if( ClassInstanceChanged != null )
				ClassInstanceChanged( sender, new EventArgs<StoredEntityState>( modification ) );
		}

		#endregion

		#region components
		/// <summary>
		/// No child entities are stored along with these statistics.
		/// </summary>
		protected override IDatastorable[] Components
		{
			get
			{
				IDatastorable[] components = new IDatastorable[0];

				return components;
			}
		}

		#endregion

		#region DALBase Members
		/// <summary>
		/// Sets _id to -1 because the row has no id of its own, then reads each column with a
		/// direct cast, so column types must be exactly Int64, Int32 or Single as written. Any
		/// failure, including a missing column, is rethrown as Team2EngineDALException with the
		/// original as inner exception.
		/// </summary>
		protected override void DbLoad( DataRow loadedValues, Renridor.CardioGX.Engine.DAL.SelectCommands.SelectPropertiesEnum properties )
		{
			if( loadedValues == null )
			{
				throw new ArgumentNullException( "loadedValues" );
			}

			try
			{
				_id = -1;
				_sessionId = (Int64)loadedValues[ "Session_ID" ];
				_exerciserId = ( Int64 )loadedValues[ "Exerciser_ID" ];
				_exerciserHRMax = ( Int32 )loadedValues[ "Exerciser_MaxHR" ];
				_exerciserAnaerobicThreshold = ( Int32 )loadedValues[ "Exerciser_Anaerobic_Threshold" ];
				_maxHR = ( Int32 )loadedValues[ "Statistics_MaxHR" ];
				_avgHR = ( Int32 )loadedValues[ "Statistics_AvgHR" ];
				// KCal and TLoad are read as Single and widened to double, and saved with
				// DbType.Single, so they keep only single precision across a save and load.
				_kCal = ( Single )loadedValues[ "Statistics_KCal" ];
				_tLoad = ( Single )loadedValues[ "Statistics_TLoad" ];
				// A NULL blob becomes an empty array instead of going through LoadHRData.
				_hr1Data = ( loadedValues.IsNull( "Statistics_HR1_Data" ) ) ? new short[0] : DatabaseTools.LoadHRData( new System.IO.MemoryStream( ( byte[] )loadedValues[ "Statistics_HR1_Data" ] ) );
				//Load TimeInSportZones
				_timeInSportZones = new TimeSpan[ 5 ];
				// Zone times are stored as ticks: 90 seconds is 900,000,000 ticks, turned back
				// into a TimeSpan by FromTicks.
				for( int i = 0; i < 5; i++ )
				{
					_timeInSportZones[ i ] = TimeSpan.FromTicks( ( Int64 )loadedValues[ string.Format( "Statistics_Sport_Zone_Time_{0}", i ) ] );
				}
				_totalTime = TimeSpan.FromTicks( ( Int64 )loadedValues[ "Statistics_Total_Time" ] );
				_feedback = ( Int32 ) loadedValues[ "Statistics_Feedback" ];

			}
			catch( Exception e )
			{
				throw new Team2EngineDALException( "Can't load SessionParticipantStatistics", e );
			}
		}

		/// <summary>
		/// Empty because the row is found by the two id parameters rather than by one key column.
		/// </summary>
		protected override string PrimaryKeyName
		{
			get
			{
				return string.Empty;
			}
		}
		protected override IDataParameter[] SelectSqlParameters
		{
			get
			{
				IDataParameter[] parameters = new IDataParameter[2];
				parameters[ 0 ] = new SQLiteParameter( "Session_ID", DbType.Int64 );
				parameters[ 0 ].Value = _sessionId;
				parameters[ 1 ] = new SQLiteParameter( "Exerciser_ID", DbType.Int64 );
				parameters[ 1 ].Value = _exerciserId;
				return parameters;
			}
		}

		protected override string SelectSql
		{
			get
			{
				return
					"SELECT Session_ID,Exerciser_ID, Exerciser_MaxHR, Exerciser_Anaerobic_Threshold, Statistics_MaxHR, Statistics_AvgHR, Statistics_KCal, Statistics_TLoad, Statistics_HR1_Data, Statistics_Sport_Zone_Time_0, Statistics_Sport_Zone_Time_1, Statistics_Sport_Zone_Time_2, Statistics_Sport_Zone_Time_3, Statistics_Sport_Zone_Time_4, Statistics_Total_Time, Statistics_Feedback FROM SessionParticipants WHERE Session_ID = @Session_ID AND Exerciser_ID = @Exerciser_ID;";
			}
		}
		protected override CommandType SelectCommandType
		{
			get
			{
				return CommandType.Text;
			}
		}


		/// <summary>
		/// Insert reuses the update statement and its parameters, so inserting writes the
		/// statistics into the SessionParticipants row matched by the two ids and adds no row.
		/// </summary>
		protected override IDataParameter[] InsertSqlParameters
		{
			get
			{
				return UpdateSqlParameters;
			}
		}

		protected override string InsertSql
		{
			get
			{
				return UpdateSql;
			}
		}

		protected override CommandType InsertCommandType
		{
			get
			{
				return UpdateCommandType;
			}
		}

		protected override IDataParameter[] UpdateSqlParameters
		{
			get
			{
				// Sixteen slots: nine single fields, five zone times, then total time and feedback
				// (9 + 5 + 2); a new column needs a larger array and a matching SET entry.
				IDataParameter[] parameters = new IDataParameter[ 16 ];
				int i = 0;
				parameters[ i ] = new SQLiteParameter( "Session_ID", DbType.Int64 );
				( ( IDataParameter )parameters[ i++ ] ).Value = _sessionId;
				parameters[ i ] = new SQLiteParameter( "Exerciser_ID", DbType.Int64 );
				( ( IDataParameter )parameters[ i++ ] ).Value = _exerciserId;
				parameters[ i ] = new SQLiteParameter( "Exerciser_MaxHR", DbType.Int32 );
				( ( IDataParameter )parameters[ i++ ] ).Value = _exerciserHRMax;
				parameters[ i ] = new SQLiteParameter( "Exerciser_Anaerobic_Threshold", DbType.Int32 );
				( ( IDataParameter )parameters[ i++ ] ).Value = _exerciserAnaerobicThreshold;
				parameters[ i ] = new SQLiteParameter( "Statistics_MaxHR", DbType.Int32 );
				( ( IDataParameter )parameters[ i++ ] ).Value = _maxHR;
				parameters[ i ] = new SQLiteParameter( "Statistics_AvgHR", DbType.Int32 );
				( ( IDataParameter )parameters[ i++ ] ).Value = _avgHR;
				parameters[ i ] = new SQLiteParameter( "Statistics_KCal", DbType.Single );
				( ( IDataParameter )parameters[ i++ ] ).Value = _kCal;
				parameters[ i ] = new SQLiteParameter( "Statistics_TLoad", DbType.Single );
				( ( IDataParameter )parameters[ i++ ] ).Value = _tLoad;
				parameters[ i ] = new SQLiteParameter( "Statistics_HR1_Data", DbType.Binary );
				( ( IDataParameter )parameters[ i++ ] ).Value = DatabaseTools.SaveHRData( _hr1Data );
				// Always writes five zone columns whatever the array length; zones missing from a
				// shorter array are saved as 0 ticks.
				for( int ti = 0; ti < 5; ti++ )
				{
					parameters[ i ] = new SQLiteParameter( string.Format( "Statistics_Sport_Zone_Time_{0}", ti ), DbType.Int64 );
					( ( IDataParameter )parameters[ i++ ] ).Value = ( ti < _timeInSportZones.Length ) ? _timeInSportZones[ ti ].Ticks : 0L;
				}
				parameters[ i ] = new SQLiteParameter( "Statistics_Total_Time", DbType.Int64 );
				( ( IDataParameter )parameters[ i++ ] ).Value = _totalTime.Ticks;
				parameters[ i ] = new SQLiteParameter( "Statistics_Feedback", DbType.Int32 );
				( ( IDataParameter )parameters[ i++ ] ).Value = _feedback;
				return parameters;
			}
		}

		/// <summary>
		/// The SET list rewrites Session_ID and Exerciser_ID with the same values used in WHERE, so
		/// the key pair itself never changes.
		/// </summary>
		protected override string UpdateSql
		{
			get
			{
				return
					"UPDATE	SessionParticipants "
					+ "SET Session_ID         = @Session_ID,"
					+ " Exerciser_ID       = @Exerciser_ID,"
					+ " Exerciser_MaxHR    = @Exerciser_MaxHR,"
					+ " Exerciser_Anaerobic_Threshold    = @Exerciser_Anaerobic_Threshold,"
					+ " Statistics_MaxHR   = @Statistics_MaxHR,"
					+ " Statistics_AvgHR   = @Statistics_AvgHR,"
					+ " Statistics_KCal    = @Statistics_KCal,"
					+ " Statistics_TLoad    = @Statistics_TLoad,"
					+ " Statistics_HR1_Data    = @Statistics_HR1_Data,"
					+ " Statistics_Sport_Zone_Time_0   = @Statistics_Sport_Zone_Time_0,"
					+ " Statistics_Sport_Zone_Time_1   = @Statistics_Sport_Zone_Time_1,"
					+ " Statistics_Sport_Zone_Time_2   = @Statistics_Sport_Zone_Time_2,"
					+ " Statistics_Sport_Zone_Time_3   = @Statistics_Sport_Zone_Time_3,"
					+ " Statistics_Sport_Zone_Time_4   = @Statistics_Sport_Zone_Time_4,"
					+ " Statistics_Total_Time          = @Statistics_Total_Time,"
					+ " Statistics_Feedback          = @Statistics_Feedback "
					+ "WHERE Session_ID = @Session_ID AND Exerciser_ID = @Exerciser_ID;";
			}
		}


		protected override CommandType UpdateCommandType
		{
			get
			{
				return CommandType.Text;
			}
		}

		/// <summary>
		/// No parameters and, below, an empty statement: these statistics are not removed through
		/// this class.
		/// </summary>
		protected override IDataParameter[] DeleteSqlParameters
		{
			get
			{
				IDataParameter[] parameters = new IDataParameter[ 0 ];

				return parameters;
			}
		}

		protected override string DeleteSql
		{
			get
			{
				return string.Empty;
			}
		}
		protected override CommandType DeleteCommandType
		{
			get
			{
				return CommandType.Text;
			}
		}
		#endregion
		/// <summary>
		/// Two objects are equal when session id and exerciser id match, and GetHashCode uses the
		/// same pair, so equal objects hash alike in dictionaries.
		/// </summary>
		public override bool Equals( object obj )
		{
			SessionParticipantStatistics temp = obj as SessionParticipantStatistics;
			if( temp == null )
			{
				return false;
			}

			return _sessionId == temp._sessionId && _exerciserId == temp._exerciserId;
		}

		/// <summary>
		/// Example: session 3 and exerciser 5 give 3 ^ 5 = 6. Swapping the ids gives the same hash,
		/// which is allowed because Equals still tells them apart.
		/// </summary>
		public override int GetHashCode()
		{
			return _sessionId.GetHashCode() ^ _exerciserId.GetHashCode();
		}

	}
}
