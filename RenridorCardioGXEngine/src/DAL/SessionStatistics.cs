/*
 * Holds the sport-zone setup of one session, meaning a session type name, a zone type and the
 * names, colours and values of the zones, and maps it onto the SessionStatistics table keyed by
 * Session_ID. The id-only constructor prepares empty arrays that DbLoad fills in place. The full
 * constructor validates the caller's arrays and keeps them. Setters call Modifying and then
 * Modified only on a real change. Select, update and delete need a session id and throw when it is
 * null, and equality and hashing also depend on that id.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Drawing;
using Renridor.CardioGX.Engine.Database;

namespace Renridor.CardioGX.Engine.DAL
{
	internal class SessionStatistics:StoredEntity, ISessionStatistics
	{

        /// <summary>
        /// Nullable so an object can exist before its session has an id; SessionId exposes it as
        /// int?.
        /// </summary>
        private Int64? _sessionId;
		private SportZonesType _sportZoneType;
		private string _sessionTypeName;
		/// <summary>
		/// Five names and five colours but six values; GetSportZonesCount looks only at the first
		/// five values.
		/// </summary>
		private string[] _sportZoneNames;
		private Color[] _sportZoneColors;
		private int[] _sportZoneValues;


        /// <summary>
        /// Arrays of length 5, 5 and 6 are created for DbLoad to fill in place; the zone type keeps
        /// its default enum value.
        /// </summary>
        internal SessionStatistics(long sessionId)
            : base(-1)
        {
            _sessionId = sessionId;
			_sessionTypeName = string.Empty;
			_sportZoneNames = new string[ 5 ];
			_sportZoneColors = new Color[ 5 ];
			_sportZoneValues = new int[ 6 ];
		}

		/// <summary>
		/// The arrays are kept by reference, not copied. Their lengths are checked because later
		/// code relies on them: the setters demand the same length, and DbLoad and the parameter
		/// builders use indexes 0 to 4 and 0 to 5.
		/// </summary>
		internal SessionStatistics( ISession session, string sessionTypeName, SportZonesType sportZoneType, string[] sportZoneNames, Color[] sportZoneColors, int[] sportZoneValues )
		{
			if( session == null )
				throw new ArgumentNullException( "session" );

			if( session.Id == null )
				throw new ArgumentException( "session's Id is null" );

			if( sportZoneNames == null )
				throw new ArgumentNullException( "sportZoneNames" );

			if( sportZoneNames.Length != 5 )
				throw new ArgumentException( "Invalid number of SportZones in array", "sportZoneNames" );

			if( sportZoneColors == null )
				throw new ArgumentNullException( "sportZoneColors" );

			if( sportZoneColors.Length != 5 )
				throw new ArgumentException( "Invalid number of SportZones in array", "sportZoneColors" );

			if( sportZoneValues == null )
				throw new ArgumentNullException( "sportZoneValues" );

			if( sportZoneValues.Length != 6 )
				throw new ArgumentException( "Invalid number of SportZones in array", "sportZoneValues" );

			_sessionId = ( session.Id == null ) ? null : ( Int64? )session.Id;
			_sessionTypeName = sessionTypeName;
			_sportZoneType = sportZoneType;
			_sportZoneNames = sportZoneNames;
			_sportZoneColors = sportZoneColors;
			_sportZoneValues = sportZoneValues;
		}

		/// <summary>
		/// Counts the leading values before the first -1 among the first five entries; the sixth
		/// value is never examined. Example: {40, 55, 70, -1, 90, 100} gives 3 because the loop
		/// stops at index 3, and with no -1 the result is 5.
		/// </summary>
		public int GetSportZonesCount()
		{
			int count = 0;

			for( int i = 0; i < _sportZoneValues.Length - 1; i++ )
			{
				if( _sportZoneValues[i] == -1 )
					break;

				count++;
			}

			return count;
		}

		#region ISessionStatistics Members

		 /// <summary>
		/// SessionId may be null in case you have just created a new instance of SessionStatistics
		/// </summary>
        public int? SessionId
        {
            get
            {
                return (_sessionId == null) ? null : (int?)_sessionId;
            }
            set
            {
                Modifying();
                // The int? value is lifted to long? for the comparison, so setting null over null
                // records no change.
                if (_sessionId != value)
                {
                    _sessionId = (value == null) ? null : (Int64?)value;
                    Modified();
                }
            }
        }

		public string SessionTypeName
		{
			get
			{
				return _sessionTypeName;
			}

			set
			{
				Modifying();
				// Strings compare by value, so assigning an equal string does not call Modified.
				if( _sessionTypeName != value )
				{
					_sessionTypeName = value;
					Modified();
				}
			}
		}

		public SportZonesType SportZoneType
		{
			get
			{
				return _sportZoneType;
			}

			set
			{
				Modifying();
				if( _sportZoneType != value )
				{
					_sportZoneType = value;
					Modified();
				}
			}
		}

		public string[] SportZoneNames
		{
			get
			{
				return _sportZoneNames;
			}

			set
			{
				// The null and length checks come before Modifying, so Modifying is not called for
				// a rejected array.
				if( value == null )
				{
					throw new ArgumentNullException( "value" );
				}
				if( value.Length != _sportZoneNames.Length )
				{
					throw new ArgumentException( "Incorrect array lenght", "value" );
				}
				Modifying();
				// Reference comparison: editing the current array in place and assigning it back
				// does not call Modified.
				if( _sportZoneNames != value )
				{
					_sportZoneNames = value;
					Modified();
				}
			}
		}
		public Color[] SportZoneColors
		{
			get
			{
				return _sportZoneColors;
			}
			set
			{
				if( value == null )
				{
					throw new ArgumentNullException( "value" );
				}
				if( value.Length != _sportZoneColors.Length )
				{
					throw new ArgumentException( "Incorrect array lenght", "value" );
				}
				Modifying();
				if( _sportZoneColors != value )
				{
					_sportZoneColors = value;
					Modified();
				}
			}
		}

		public int[] SportZoneValues
		{
			get
			{
				return _sportZoneValues;
			}
			set
			{
				if( value == null )
				{
					throw new ArgumentNullException( "value" );
				}
				if( value.Length != _sportZoneValues.Length )
				{
					throw new ArgumentException( "Incorrect array lenght", "value" );
				}
				Modifying();
				if( _sportZoneValues != value )
				{
					_sportZoneValues = value;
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
		/// No child entities are stored along with the zone setup.
		/// </summary>
		protected override IDatastorable[] Components
		{
			get 
			{
				IDatastorable[] components = new IDatastorable[ 0 ];

				return components; 
			}
		}

		#endregion

		#region DALBase Members
		/// <summary>
		/// Fills the existing arrays in place rather than allocating new ones, so their lengths
		/// must already be 5, 5 and 6. Each column is cast directly, and any failure is rethrown as
		/// Team2EngineDALException with the original inside.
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
				_sessionId = ( System.Int64 )loadedValues[ PrimaryKeyName ];
				// Stored as an integer and cast to the enum; C# does not check that the number is
				// a defined member.
				_sportZoneType = ( SportZonesType )( System.Int32 )loadedValues[ "Sport_Zone_Type" ];
				_sessionTypeName = ( System.String )loadedValues[ "Session_Type_Name" ];
				int i = 0;
				for( ; i < 5; i++ )
				{
					_sportZoneNames[ i ] = ( string )loadedValues[ string.Format( "Sport_Zone_Name_{0}", i ) ];
					// Colours are stored as Win32 colour integers with red in the low byte, so
					// pure red is 255; FromWin32 gives an opaque colour, so alpha does not survive
					// a save and load.
					_sportZoneColors[ i ] = ColorTranslator.FromWin32( ( int )loadedValues[ string.Format( "Sport_Zone_Color_{0}", i ) ] );
					_sportZoneValues[ i ] = ( int )loadedValues[ string.Format( "Sport_Zone_Value_{0}", i ) ];
				}
				// After the loop i is 5, so this reads the sixth value, Sport_Zone_Value_5, which
				// has no matching name or colour.
				_sportZoneValues[ i ] = ( int )loadedValues[ string.Format( "Sport_Zone_Value_{0}", i ) ];
			}
			catch( Exception e )
			{
				throw new Team2EngineDALException( "Can't load SessionStatistics", e );
			}
		}
		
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
                // An object without an id has no row to select by.
                if (_sessionId == null)
                {
                    throw new Team2EngineDALException("Can't select Session. Id is null.");
                }
				IDataParameter[] parameters = new IDataParameter[ 1 ];
				parameters[ 0 ] = new SQLiteParameter( PrimaryKeyName, DbType.Int64 );
                parameters[0].Value = (Int64)_sessionId;
				return parameters;
			}
		}
		
		protected override string SelectSql
		{
			get
			{
				return 
					"SELECT Session_ID, Session_Type_Name, Sport_Zone_Type, Sport_Zone_Name_0, Sport_Zone_Name_1, Sport_Zone_Name_2, Sport_Zone_Name_3, Sport_Zone_Name_4, Sport_Zone_Color_0, Sport_Zone_Color_1, Sport_Zone_Color_2, Sport_Zone_Color_3, Sport_Zone_Color_4, Sport_Zone_Value_0, Sport_Zone_Value_1, Sport_Zone_Value_2, Sport_Zone_Value_3, Sport_Zone_Value_4, Sport_Zone_Value_5 FROM SessionStatistics WHERE Session_ID = @Session_ID;";
			}
		}
		protected override CommandType SelectCommandType
		{
			get
			{
				return CommandType.Text;
			}
		}
		
		protected override IDataParameter[] InsertSqlParameters
		{
			get 
			{
				// 19 parameters: three leading fields, three per zone for five zones, and the
				// sixth value (3 + 15 + 1). They are bound by name, so the per-zone order here
				// need not follow the column order of InsertSql. Unlike select, update and delete,
				// the id is passed here without a null check.
				SQLiteParameter[] parameters = new SQLiteParameter[ 19 ];
				int i = 0;
				parameters[ i ] = new SQLiteParameter( "Session_ID", DbType.Int64 );
				( ( DbParameter )parameters[ i++ ] ).Value = _sessionId;
				parameters[ i ] = new SQLiteParameter( "Session_Type_Name", DbType.String );
				( ( DbParameter )parameters[ i++ ] ).Value = _sessionTypeName;
				// The enum is sent with DbType.Int32, matching the Int32 cast used when DbLoad
				// reads it back.
				parameters[ i ] = new SQLiteParameter( "Sport_Zone_Type", DbType.Int32 );
				( ( DbParameter )parameters[ i++ ] ).Value = _sportZoneType;
				for( int ti = 0; ti < 5; ti++ )
				{
					parameters[ i ] = new SQLiteParameter( string.Format( "Sport_Zone_Name_{0}", ti ), DbType.String );
					( ( DbParameter )parameters[ i++ ] ).Value = _sportZoneNames[ ti ];
					parameters[ i ] = new SQLiteParameter( string.Format( "Sport_Zone_Color_{0}", ti ), DbType.Int32 );
					( ( DbParameter )parameters[ i++ ] ).Value = ColorTranslator.ToWin32( _sportZoneColors[ ti ] );
					parameters[ i ] = new SQLiteParameter( string.Format( "Sport_Zone_Value_{0}", ti ), DbType.Int32 );
					( ( DbParameter )parameters[ i++ ] ).Value = _sportZoneValues[ ti ];
				}
				parameters[ i ] = new SQLiteParameter( string.Format( "Sport_Zone_Value_{0}", 5 ), DbType.Int32 );
				( ( DbParameter )parameters[ i++ ] ).Value = _sportZoneValues[ 5 ];
				return parameters;
			}
		}
		
		protected override string InsertSql
		{
			get 
			{
				return
					"INSERT INTO SessionStatistics(Session_ID, Session_Type_Name, Sport_Zone_Type, Sport_Zone_Name_0, Sport_Zone_Name_1, Sport_Zone_Name_2, Sport_Zone_Name_3, Sport_Zone_Name_4, Sport_Zone_Color_0, Sport_Zone_Color_1, Sport_Zone_Color_2, Sport_Zone_Color_3, Sport_Zone_Color_4, Sport_Zone_Value_0, Sport_Zone_Value_1, Sport_Zone_Value_2, Sport_Zone_Value_3, Sport_Zone_Value_4, Sport_Zone_Value_5 ) VALUES(@Session_ID, @Session_Type_Name, @Sport_Zone_Type, @Sport_Zone_Name_0, @Sport_Zone_Name_1, @Sport_Zone_Name_2, @Sport_Zone_Name_3, @Sport_Zone_Name_4, @Sport_Zone_Color_0, @Sport_Zone_Color_1, @Sport_Zone_Color_2, @Sport_Zone_Color_3, @Sport_Zone_Color_4, @Sport_Zone_Value_0, @Sport_Zone_Value_1, @Sport_Zone_Value_2, @Sport_Zone_Value_3, @Sport_Zone_Value_4, @Sport_Zone_Value_5 );";
			}
		}
		
		protected override CommandType InsertCommandType
		{
			get
			{
				return CommandType.Text;
			}
		}
		
		protected override IDataParameter[] UpdateSqlParameters
		{
			get
			{
				// This throws Team2EngineDatabaseException, a different type from the
				// Team2EngineDALException thrown by select and delete, which matters to callers
				// that catch by type.
				if( _sessionId == null )
				{
					throw new Team2EngineDatabaseException( "Can't update SessionStatistics. Id is null." );
				}
				IDataParameter[] parameters = new IDataParameter[ 19 ];
				int i = 0;
				parameters[ i ] = new SQLiteParameter( "Session_ID", DbType.Int64 );
                ((IDataParameter)parameters[i++]).Value = (Int64)_sessionId;
				parameters[ i ] = new SQLiteParameter( "Session_Type_Name", DbType.String );
				( ( IDataParameter )parameters[ i++ ] ).Value = _sessionTypeName;
				parameters[ i ] = new SQLiteParameter( "Sport_Zone_Type", DbType.Int32 );
				( ( IDataParameter )parameters[ i++ ] ).Value = _sportZoneType;
				for( int ti = 0; ti < 5; ti++ )
				{
					parameters[ i ] = new SQLiteParameter( string.Format( "Sport_Zone_Name_{0}", ti ), DbType.String );
					( ( IDataParameter )parameters[ i++ ] ).Value = _sportZoneNames[ ti ];
					parameters[ i ] = new SQLiteParameter( string.Format( "Sport_Zone_Color_{0}", ti ), DbType.Int32 );
					( ( IDataParameter )parameters[ i++ ] ).Value = ColorTranslator.ToWin32( _sportZoneColors[ ti ] );
					parameters[ i ] = new SQLiteParameter( string.Format( "Sport_Zone_Value_{0}", ti ), DbType.Int32 );
					( ( IDataParameter )parameters[ i++ ] ).Value = _sportZoneValues[ti];
				}
				parameters[ i ] = new SQLiteParameter( string.Format( "Sport_Zone_Value_{0}", 5 ), DbType.Int32 );
				( ( IDataParameter )parameters[ i++ ] ).Value = _sportZoneValues[ 5 ];
				return parameters;
			}
		}
		
		/// <summary>
		/// Session_ID appears only in WHERE, so an update never moves the setup to another session.
		/// </summary>
		protected override string UpdateSql
		{
			get 
			{
				return 
					"UPDATE	SessionStatistics "
					+ "SET Sport_Zone_Type        = @Sport_Zone_Type,"
					+ " Session_Type_Name      = @Session_Type_Name,"
					+ " Sport_Zone_Name_0      = @Sport_Zone_Name_0,"
					+ " Sport_Zone_Name_1      = @Sport_Zone_Name_1,"
					+ " Sport_Zone_Name_2      = @Sport_Zone_Name_2,"
					+ " Sport_Zone_Name_3      = @Sport_Zone_Name_3,"
					+ " Sport_Zone_Name_4      = @Sport_Zone_Name_4,"
					+ " Sport_Zone_Color_0     = @Sport_Zone_Color_0,"
					+ " Sport_Zone_Color_1     = @Sport_Zone_Color_1,"
					+ " Sport_Zone_Color_2     = @Sport_Zone_Color_2,"
					+ " Sport_Zone_Color_3     = @Sport_Zone_Color_3,"
					+ " Sport_Zone_Color_4     = @Sport_Zone_Color_4,"
					+ " Sport_Zone_Value_0     = @Sport_Zone_Value_0,"
					+ " Sport_Zone_Value_1     = @Sport_Zone_Value_1,"
					+ " Sport_Zone_Value_2     = @Sport_Zone_Value_2,"
					+ " Sport_Zone_Value_3     = @Sport_Zone_Value_3,"
					+ " Sport_Zone_Value_4     = @Sport_Zone_Value_4,"
					+ " Sport_Zone_Value_5     = @Sport_Zone_Value_5 " 
					+ "WHERE Session_ID = @Session_ID;";
			}
		}
		
		protected override CommandType UpdateCommandType
		{
			get
			{
				return CommandType.Text;
			}
		}
		
		protected override IDataParameter[] DeleteSqlParameters
		{
			get
			{
                // An object without an id has no row to delete.
                if (_sessionId == null)
                {
                    throw new Team2EngineDALException("Can't delete SessionStatistics. Id is null.");
                }
                IDataParameter[] parameters = new IDataParameter[1];
				parameters[ 0 ] = new SQLiteParameter( PrimaryKeyName, DbType.Int64 );
                ((IDataParameter)parameters[0]).Value = (Int64)_sessionId;
				return parameters;
			}
		}
		
		protected override string DeleteSql
		{
			get
			{
				return "DELETE FROM SessionStatistics WHERE Session_ID = @Session_ID;";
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
		public override bool Equals(object obj)
		{
			SessionStatistics temp = obj as SessionStatistics;
            if (temp == null)
            {
                return false;
            }
            // Two objects without ids are only equal if they are the same instance, so unsaved
            // settings are never treated as duplicates. Objects with an id hash by that id, so
            // objects that are equal by id hash alike.
            if (_sessionId == null && temp._sessionId == null)
            {
                return object.ReferenceEquals(this, temp);
            }
			return _sessionId == temp._sessionId;
		}

		public override int GetHashCode()
		{
			if( _sessionId != null )
			{
				return _sessionId.Value.GetHashCode();
			}
			// Without an id the hash falls back to the base class. Once SessionId is set, the hash
			// switches to the id's hash, so don't change SessionId while the object is a key in a
			// hashed collection.
			return base.GetHashCode();
		}

	}
}
