/*
 * A persisted session type holding a name, two motivation settings, the type of its intensity
 * zones, and child collections of sport zones and advertisements. Each setter calls Modifying
 * first and calls Modified only when the stored value actually changes. Persistence comes from the
 * StoredEntity base, which these overrides feed with SQL text, command types and parameter arrays
 * for select, insert, update and delete. DbLoad copies one SessionType row back into the fields.
 * Components hands the two child collections to the base. Equality and the hash both follow the
 * database Id once one exists.
 */
using System;
using System.Data;
using System.Data.SQLite;
using Renridor.CardioGX.Engine.DAL.SelectCommands.SessionTypeCollection;

namespace Renridor.CardioGX.Engine.DAL
{
    internal class SessionType : StoredEntity, ISessionType
    {
        //
        // Fields
        //
        private string _name;

        /// <summary>
        /// These are the defaults for a type created by name: kcal motivation off with 1000, and
        /// same-zone motivation off with 5. DbLoad overwrites all four from the row.
        /// </summary>
        private bool _motivationKCalEnabled = false;
        private int _motivationKCalValue = 1000;
        private bool _motivationSameZoneEnabled = false;
        private int _motivationSameZoneValue = 5;

        /// <summary>
        /// Both constructors create this collection with this instance as owner, and there is no
        /// setter, so it is never null.
        /// </summary>
        private SportZoneCollection _intensityZones; //not null
        /// <summary>
        /// Stays HRmax until the setter or DbLoad changes it.
        /// </summary>
        private SportZonesType _intensityZonesType = SportZonesType.HRmax;

        private AdvertisementCollection _advertisements; //not null

        //
        // Event handler
        //
        public static EventHandler<EventArgs<StoredEntityState>> ClassInstanceChanged;

        //
        // Constructor
        //
        internal SessionType( long sessionTypeId )
            : base( sessionTypeId )
        {
            // The name is empty until DbLoad sets it. The Name setter rejects empty values, so an
            // empty name can only come from this constructor.
            _name = String.Empty;

            // The child collections receive this instance as their owner.
            _intensityZones = new SportZoneCollection( this );
            _advertisements = new AdvertisementCollection( this );        
        }
        /// <summary>
        /// Builds a new session type from a name. Unlike the id constructor, it passes no id to the
        /// base.
        /// </summary>
        internal SessionType( string sessionTypeName )
        {
            if( string.IsNullOrEmpty( sessionTypeName ) )
            {
                // An empty string throws here just as null does, and the exception reports the
                // parameter as "sessionName".
                throw new ArgumentNullException( "sessionName" );
            }

            _name = sessionTypeName;

            _intensityZones = new SportZoneCollection( this );
            _advertisements = new AdvertisementCollection( this );
        }

        //
        // ISessionType
        //
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // Null or empty names are refused, so a session type created by name keeps a
                // non-empty name.
                if( string.IsNullOrEmpty( value ) )
                {
                    throw new ArgumentNullException( "value" );
                }

                // Modifying runs before the comparison, so it is called even when the value turns
                // out unchanged. Modified follows only when the value differs.
                Modifying();

                if( !String.Equals( _name, value ) )
                {
                    _name = value;

                    Modified();
                }
            }
        }

        public bool MotivationKCalEnabled
        {
            get
            {
                return _motivationKCalEnabled;
            }
            set
            {
                Modifying();

                if( !bool.Equals( _motivationKCalEnabled, value ) )
                {
                    _motivationKCalEnabled = value;

                    Modified();
                }
            }
        }

        public bool MotivationSameZoneEnabled
        {
            get
            {
                return _motivationSameZoneEnabled;
            }
            set
            {
                Modifying();

                // object.Equals boxes both bools but still compares them by value.
                if( !object.Equals( _motivationSameZoneEnabled, value ) )
                {
                    _motivationSameZoneEnabled = value;

                    Modified();
                }
            }
        }

        /// <summary>
        /// No range check is made: zero or negative values are stored as given.
        /// </summary>
        public int MotivationSameZoneValue
        {
            get
            {
                return _motivationSameZoneValue;
            }
            set
            {
                Modifying();

                if( !object.Equals( _motivationSameZoneValue, value ) )
                {
                    _motivationSameZoneValue = value;

                    Modified();
                }
            }
        }

        /// <summary>
        /// Any int is accepted, including zero or negative values.
        /// </summary>
        public int MotivationKCalValue
        {
            get
            {
                return _motivationKCalValue;
            }
            set
            {
                Modifying();

                if( !object.Equals( _motivationKCalValue, value ) )
                {
                    _motivationKCalValue = value;

                    Modified();
                }
            }
        }

        /// <summary>
        /// Returns the owned collection itself. Callers change its contents, never the reference.
        /// </summary>
        public IAdvertisementCollection Advertisements
        {
            get
            {
                return _advertisements;
            }
        }

        /// <summary>
        /// Returns the owned zone collection, created in the constructor and never replaced.
        /// </summary>
        public ISportZoneCollection IntensityZones
        {
            get
            {
                return _intensityZones;
            }
        }
        
        public SportZonesType IntensityZonesType
        {
            get
            {
                return _intensityZonesType;
            }
            set
            {
                Modifying();

                // Enum comparison by value. For example, setting HRmax while it is already HRmax
                // leaves Modified uncalled.
                if( !_intensityZonesType.Equals( value ) )
                {
                    _intensityZonesType = value;

                    Modified();
                }
            }
        }



        //
        // StoredEntity
        //
        protected override void OnClassInstanceChanged( object sender, StoredEntityState modification )
        {
            // ClassInstanceChanged is a public static delegate field shared by every SessionType.
            // Any code can assign or clear it. The null check skips the call when nobody has
            // subscribed.
            if( ClassInstanceChanged != null )
            {
                ClassInstanceChanged( sender, new EventArgs<StoredEntityState>( modification ) );
            }
        }

        protected override IDatastorable[] Components
        {
            get
            {
                // A new array is built on each read, listing the zones first and then the
                // advertisements.
                return new IDatastorable[] { _intensityZones, _advertisements };
            }
        }

        protected override void DbLoad( DataRow loadedValues, SelectCommands.SelectPropertiesEnum properties )
        {
            if( loadedValues == null )
            {
                // A null row is refused before the try block, so it surfaces as
                // ArgumentNullException, not as the DAL exception.
                throw new ArgumentNullException( "loadedValues" );
            }

            try
            {
                // These are direct unboxing casts, so each column's boxed type must match exactly:
                // long for the key, string for the name, int for the rest. A DBNull or a
                // differently typed value throws InvalidCastException, which the catch wraps.
                _id = (long)loadedValues[PrimaryKeyName];
                _name = (string)loadedValues["SessionType_Name"];                
                _intensityZonesType = (SportZonesType)loadedValues["SportZoneSet_Type"];
                // Any nonzero stored value means enabled. For example, 0 gives false, while 1 or 2
                // give true.
                _motivationKCalEnabled = ( (int)loadedValues["Motivation_KCal_Enabled"] == 0 ? false : true );
                _motivationKCalValue = (int)loadedValues["Motivation_KCal_Value"];
                _motivationSameZoneEnabled = ( (int)loadedValues["Motivation_SameZone_Enabled"] == 0 ? false : true );
                _motivationSameZoneValue = (int)loadedValues["Motivation_SameZone_Value"];
            }
            catch( Exception exc )
            {
                // Every load failure is rethrown as Team2EngineDALException with the original
                // exception as inner.
                throw new Team2EngineDALException( "Can't load Session", exc );
            }
        }

        protected override string PrimaryKeyName
        {
            get
            {
                return "SessionType_ID";
            }
        }

        protected override IDataParameter[] SelectSqlParameters
        {
            get
            {
                // The id is nullable. An unsaved instance has none to select by, so the getter
                // throws before reading Value.
                if( _id == null )
                {
                    throw new Team2EngineDALException( "Can't select SessionType. Id is null." );
                }

                var sqlParameters = new IDataParameter[1];
                // The parameter name equals the key column, and the SQL refers to it as
                // @SessionType_ID.
                sqlParameters[0] = new SQLiteParameter( PrimaryKeyName, DbType.Int64 );
                sqlParameters[0].Value = _id.Value;

                return sqlParameters;
            }
        }

        protected override string SelectSql
        {
            get
            {
                // Returns exactly the seven columns DbLoad reads, filtered to one key.
                return "SELECT SessionType_ID,SessionType_Name,SportZoneSet_Type, Motivation_KCal_Enabled, Motivation_KCal_Value, Motivation_SameZone_Enabled, Motivation_SameZone_Value "
                    + "FROM SessionType "
                    + "WHERE SessionType_ID = @SessionType_ID;";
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
                // Six parameters are built. SessionType_ID is not part of the insert, so its value
                // comes from the database side.
                var sqlParameters = new SQLiteParameter[6];

                int i = 0;
                // IDataParameter [SessionType_Name]
                sqlParameters[i] = new SQLiteParameter( "SessionType_Name", DbType.String );
                // Each pair creates the parameter at index i, then sets its Value and advances i.
                // After the sixth pair i is 6, the array length.
                sqlParameters[i++].Value = _name;
                // IDataParameter [SportZoneSet_Type]
                sqlParameters[i] = new SQLiteParameter( "SportZoneSet_Type", DbType.Int32 );
                // The enum value is passed as is, and the parameter is typed Int32.
                sqlParameters[i++].Value = _intensityZonesType;
                // IDataParameter [MotivationKCalEnabled]
                sqlParameters[i] = new SQLiteParameter( "Motivation_KCal_Enabled", DbType.Int32 );
                // Bools are written as 1 or 0, which DbLoad reads back as false for 0 and true
                // otherwise.
                sqlParameters[i++].Value = _motivationKCalEnabled ? 1 : 0;
                // IDataParameter [MotivationKCalValue]
                sqlParameters[i] = new SQLiteParameter( "Motivation_KCal_Value", DbType.Int32 );
                sqlParameters[i++].Value = _motivationKCalValue;
                // IDataParameter [MotivationSameZoneEnabled]
                sqlParameters[i] = new SQLiteParameter( "Motivation_SameZone_Enabled", DbType.Int32 );
                sqlParameters[i++].Value = _motivationSameZoneEnabled ? 1 : 0;
                // IDataParameter [MotivationSameZoneValue]
                sqlParameters[i] = new SQLiteParameter( "Motivation_SameZone_Value", DbType.Int32 );
                sqlParameters[i++].Value = _motivationSameZoneValue;

                return sqlParameters;
            }
        }

        protected override string InsertSql
        {
            get
            {
                return "INSERT INTO SessionType(SessionType_Name,SportZoneSet_Type,Motivation_KCal_Enabled, " +
                    "Motivation_KCal_Value, Motivation_SameZone_Enabled, Motivation_SameZone_Value ) " +
                    "VALUES(@SessionType_Name,@SportZoneSet_Type,@Motivation_KCal_Enabled, " +
                    "@Motivation_KCal_Value, @Motivation_SameZone_Enabled, @Motivation_SameZone_Value );";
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
                if( _id == null )
                {
                    // This getter throws Team2EngineDatabaseException, whereas the select and
                    // delete getters throw Team2EngineDALException. Callers catching one type will
                    // not see the other.
                    throw new Team2EngineDatabaseException( "Can't update SessionType. Id is null." );
                }

                // Seven parameters: the key for the WHERE clause plus the six value columns of the
                // insert.
                var sqlParameters = new IDataParameter[7];

                int i = 0;
                // IDataParameter [SessionType_ID]
                sqlParameters[i] = new SQLiteParameter( PrimaryKeyName, DbType.Int64 );
                sqlParameters[i++].Value = _id.Value;
                // IDataParameter [SessionType_Name]
                sqlParameters[i] = new SQLiteParameter( "SessionType_Name", DbType.String );
                sqlParameters[i++].Value = _name;
                // IDataParameter [SportZoneSet_Type]
                sqlParameters[i] = new SQLiteParameter( "SportZoneSet_Type", DbType.Int32 );
                sqlParameters[i++].Value = _intensityZonesType;
                // IDataParameter [MotivationKCalEnabled]
                sqlParameters[i] = new SQLiteParameter( "Motivation_KCal_Enabled", DbType.Int32 );
                sqlParameters[i++].Value = _motivationKCalEnabled ? 1 : 0;
                // IDataParameter [MotivationKCalValue]
                sqlParameters[i] = new SQLiteParameter( "Motivation_KCal_Value", DbType.Int32 );
                sqlParameters[i++].Value = _motivationKCalValue;
                // IDataParameter [MotivationSameZoneEnabled]
                sqlParameters[i] = new SQLiteParameter( "Motivation_SameZone_Enabled", DbType.Int32 );
                sqlParameters[i++].Value = _motivationSameZoneEnabled ? 1 : 0;
                // IDataParameter [MotivationSameZoneValue]
                sqlParameters[i] = new SQLiteParameter( "Motivation_SameZone_Value", DbType.Int32 );
                sqlParameters[i++].Value = _motivationSameZoneValue;

                return sqlParameters;
            }
        }

        protected override string UpdateSql
        {
            get
            {
                // The tab after UPDATE is only whitespace inside the statement. The WHERE clause
                // limits the update to the row whose key matches.
                return "UPDATE\t" +
                    "SessionType " +
                    "SET " +
					"SessionType_Name = @SessionType_Name," +
                    "SportZoneSet_Type = @SportZoneSet_Type, " +
                    "Motivation_KCal_Enabled = @Motivation_KCal_Enabled, " +
                    "Motivation_KCal_Value = @Motivation_KCal_Value, " +
                    "Motivation_SameZone_Enabled = @Motivation_SameZone_Enabled, " +
                    "Motivation_SameZone_Value = @Motivation_SameZone_Value " +
                    "WHERE " +
                    "SessionType_ID = @SessionType_ID;";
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
                if( _id == null )
                {
                    // Without an id there is no row to target, so deletion of an unsaved instance
                    // is refused.
                    throw new Team2EngineDALException( "Can't delete SessionType. Id is null." );
                }

                var sqlParameters = new IDataParameter[1];
                sqlParameters[0] = new SQLiteParameter( PrimaryKeyName, DbType.Int64 );
                sqlParameters[0].Value = _id.Value;

                return sqlParameters;
            }
        }

        protected override string DeleteSql
        {
            get
            {
                // Removes only the SessionType row with this key.
                return "DELETE FROM SessionType WHERE SessionType_ID = @SessionType_ID;";
            }
        }

        protected override CommandType DeleteCommandType
        {
            get
            {
                return CommandType.Text;
            }
        }

        public override bool Equals( object obj )
        {
            // Anything that is not a SessionType, including null, is unequal.
            var other = obj as SessionType;
            if( other == null )
            {
                return false;
            }
            // Two instances without ids are equal only if they are the same object.
            if( _id == null && other._id == null )
            {
                return ReferenceEquals( this, other );
            }

            // This is a lifted nullable comparison. Ids 7 and 7 are equal even for different
            // objects, while null against 7 gives false.
            return _id == other._id;
        }

        public override int GetHashCode()
        {
            // The base class hashes stored instances by Id, which follows the Id-based equality
            // above.
            return base.GetHashCode();
        }
    }
}
