/*
 * Persists the base-station setup wizard's settings: network state, base-station count, connection
 * state, an advanced-settings flag, an ESS id, a wireless network key, and a completed flag.
 * Setters follow the pattern of calling Modifying and then calling Modified only on a real change.
 * None of the SQL uses a key: select reads the first row with LIMIT 1, while update and delete
 * affect every row. That means the table is treated as holding one settings row. The primary key
 * name is empty, and select and delete take no parameters.
 */
using System;
using System.Data;
using System.Data.SQLite;
using Renridor.CardioGX.Engine.DAL.SelectCommands;

namespace Renridor.CardioGX.Engine.DAL
{
    internal class WizardSettings : StoredEntity, IWizardSettings
    {
        #region Fields
        /// <summary>
        /// The two state fields are enums. They are stored as integers, and DbLoad converts them
        /// back with Convert.ToInt32 and a cast.
        /// </summary>
        private BaseStationNetworkState _baseStationNetwork;
        private int _baseStationCount;
        private bool _useAdvancedSettings;
        private string _essId;
        private string _wirelessNetworkKey;
        private bool _settingsCompleted;
        private BaseStationConnectionState _baseStationConnection;
        #endregion

        /// <summary>
        /// A public static delegate field shared by every WizardSettings instance.
        /// OnClassInstanceChanged invokes it.
        /// </summary>
        public static EventHandler<EventArgs<StoredEntityState>> ClassInstanceChanged;

        //
        // Constructor
        //

        internal WizardSettings()
        {
            // Defaults for fresh settings: nothing configured, zero stations, both flags off.
            // _essId and _wirelessNetworkKey stay null until set or loaded.
            _useAdvancedSettings = false;
            _baseStationCount = 0;
            _baseStationConnection = BaseStationConnectionState.NotConfigured;
            _baseStationNetwork = BaseStationNetworkState.NotConfigured;
            _settingsCompleted = false;
        }

        public BaseStationNetworkState BaseStationNetwork
        {
            get
            {
                return _baseStationNetwork;
            }
            set
            {
                // Modifying always runs. Modified runs only if the new state differs from the
                // stored one.
                Modifying();

                if( !_baseStationNetwork.Equals( value ) )
                {
                    _baseStationNetwork = value;
                    Modified();
                }
            }
        }
        public int BaseStationCount
        {
            get
            {
                return _baseStationCount;
            }
            set
            {
                Modifying();

                // No range check is made, so negative counts are stored as given.
                if( !_baseStationCount.Equals( value ) )
                {
                    _baseStationCount = value;
                    Modified();
                }
            }
        }
        public bool UseAdvancedSettings
        {
            get
            {
                return _useAdvancedSettings;
            }
            set
            {
                Modifying();

                if( !_useAdvancedSettings.Equals( value ) )
                {
                    _useAdvancedSettings = value;
                    Modified();
                }
            }
        }

        public string EssId
        {
            get
            {
                return _essId;
            }
            set
            {
                Modifying();

                // The static string.Equals treats two nulls as equal, so assigning null over null
                // does not call Modified.
                if( !string.Equals( _essId, value ) )
                {
                    _essId = value;
                    Modified();
                }
            }
        }

        public string WirelessNetworkKey
        {
            get
            {
                return _wirelessNetworkKey;
            }
            set
            {
                Modifying();

                // The key is compared and stored as plain text, exactly as given.
                if( !string.Equals( _wirelessNetworkKey, value ) )
                {
                    _wirelessNetworkKey = value;
                    Modified();
                }
            }
        }

        public bool SettingsCompleted
        {
            get
            {

                return _settingsCompleted;
            }
            set
            {
                Modifying();

                // Comparison is by bool value, so repeating the current value leaves Modified
                // uncalled.
                if( !_settingsCompleted.Equals( value ) )
                {
                    _settingsCompleted = value;
                    Modified();
                }
            }
        }

        public BaseStationConnectionState BaseStationConnection
        {
            get
            {
                return _baseStationConnection;
            }
            set
            {
                Modifying();

                if( !_baseStationConnection.Equals( value ) )
                {
                    _baseStationConnection = value;
                    Modified();
                }
            }
        }

        
        protected override string UpdateSql
        {
            get
            {
                // There is no WHERE clause, so every row in WizardSettings receives these values.
                return "UPDATE\t" +
                        "WizardSettings " +
                        "SET " +
						"BaseStationNetwork = @BaseStationNetwork," +
                        "BaseStationCount = @BaseStationCount, " +
                        "BaseStationConnection = @BaseStationConnection, " +
                        "UseAdvancedSettings = @UseAdvancedSettings, " +
                        "EssId = @EssId, " +
                        "WirelessNetworkKey = @WirelessNetworkKey, " +
                        "SettingsCompleted = @SettingsCompleted";
            }
        }

        protected override string SelectSql
        {
            get
            {
                // LIMIT 1 without ORDER BY returns one row. If the table holds several, which one
                // comes back is up to SQLite.
                return "SELECT BaseStationNetwork,BaseStationCount,BaseStationConnection, UseAdvancedSettings, EssId, WirelessNetworkKey, SettingsCompleted "
                       + "FROM WizardSettings "
                       + "LIMIT 1;";
            }
        }

        protected override string InsertSql
        {
            get
            {
                // The insert adds a row without removing existing ones.
                return "INSERT INTO WizardSettings(BaseStationNetwork,BaseStationCount,BaseStationConnection, UseAdvancedSettings, EssId, WirelessNetworkKey, SettingsCompleted) "
                       + "VALUES(@BaseStationNetwork,@BaseStationCount,@BaseStationConnection, @UseAdvancedSettings, @EssId, @WirelessNetworkKey, @SettingsCompleted);";
            }
        }

        protected override string DeleteSql
        {
            get
            {
                // Clears the whole table.
                return "DELETE FROM WizardSettings;";
            }
        }

        protected override CommandType UpdateCommandType
        {
            get
            {
                return CommandType.Text;
            }
        }
        protected override CommandType SelectCommandType
        {
            get
            {
                return CommandType.Text;
            }
        }
        protected override CommandType InsertCommandType
        {
            get
            {
                return CommandType.Text;
            }
        }
        protected override CommandType DeleteCommandType
        {
            get
            {
                return CommandType.Text;
            }
        }

        protected override void DbLoad( DataRow loadedValues, SelectPropertiesEnum properties )
        {
            if( loadedValues == null )
            {
                throw new ArgumentNullException( "loadedValues" );
            }

            try
            {
                // Convert.ToInt32 accepts either an int or a long column value before the enum
                // cast.
                _baseStationConnection = (BaseStationConnectionState)Convert.ToInt32( loadedValues["BaseStationConnection"] );
                _baseStationNetwork = (BaseStationNetworkState)Convert.ToInt32( loadedValues["BaseStationNetwork"] );
                _baseStationCount = Convert.ToInt32( loadedValues["BaseStationCount"] );
                // Unlike the lines above, these are direct unboxing casts. UseAdvancedSettings
                // must arrive as long and SettingsCompleted as int, or InvalidCastException is
                // thrown and wrapped.
                _useAdvancedSettings = ( (long)loadedValues["UseAdvancedSettings"] == 0 ? false : true );
                // ToString on a DBNull value yields an empty string, so a NULL column loads as ""
                // rather than null.
                _essId = loadedValues["EssId"].ToString();
                _wirelessNetworkKey = loadedValues["WirelessNetworkKey"].ToString();
                _settingsCompleted = ( (int)loadedValues["SettingsCompleted"] == 0 ? false : true );

            }
            catch( Exception exc )
            {
                // Any load failure is rethrown as Team2EngineDALException with the original as
                // inner.
                throw new Team2EngineDALException( "Can't load Session", exc );
            }
        }

//
// StoredEntity
//
        protected override void OnClassInstanceChanged( object sender, StoredEntityState modification )
        {
            // Invokes the shared static delegate only when something is assigned.
            if( ClassInstanceChanged != null )
            {
                ClassInstanceChanged( sender, new EventArgs<StoredEntityState>( modification ) );
            }
        }

        protected override string PrimaryKeyName
        {
            get
            {
                // An empty key name, matching SQL that never filters by key.
                return string.Empty;
            }
        }

        protected override IDatastorable[] Components
        {
            get
            {
                // There are no child components, so an empty array is returned rather than null.
                var components = new IDatastorable[0];
                
                return components;
            }
        }


        protected override IDataParameter[] UpdateSqlParameters
        {
            get
            {
                // Seven parameters, one per SET column. Here the numeric columns are typed Int64
                // and the two flags are passed as bool values, whereas the insert uses Int32 and 1
                // or 0.
                var sqlParameters = new IDataParameter[7];

                int i = 0;

                // IDataParameter BaseStationNetwork
                sqlParameters[i] = new SQLiteParameter( "BaseStationNetwork", DbType.Int64 );
                // The enum value is passed as is, with no conversion to int.
                sqlParameters[i++].Value = _baseStationNetwork;

                // IDataParameter BaseStationCount
                sqlParameters[i] = new SQLiteParameter( "BaseStationCount", DbType.Int64 );
                sqlParameters[i++].Value = _baseStationCount;

                // IDataParameter BaseStationConnection
                sqlParameters[i] = new SQLiteParameter( "BaseStationConnection", DbType.Int64 );
                sqlParameters[i++].Value = _baseStationConnection;

                // IDataParameter UseAdvancedSettings
                sqlParameters[i] = new SQLiteParameter( "UseAdvancedSettings", DbType.Int64 );
                sqlParameters[i++].Value = _useAdvancedSettings;

                // IDataParameter EssId
                sqlParameters[i] = new SQLiteParameter( "EssId", DbType.String );
                sqlParameters[i++].Value = _essId;

                // IDataParameter WirelessNetworkKey
                sqlParameters[i] = new SQLiteParameter( "WirelessNetworkKey", DbType.String );
                sqlParameters[i++].Value = _wirelessNetworkKey;

                // IDataParameter SettingsCompleted                
                sqlParameters[i] = new SQLiteParameter( "SettingsCompleted", DbType.Int64 );
                sqlParameters[i++].Value = _settingsCompleted;

                return sqlParameters;
            }
        }

        protected override IDataParameter[] InsertSqlParameters
        {
            get
            {
                // Seven parameters, created in the same order as the INSERT column list.
                var sqlParameters = new SQLiteParameter[7];

                int i = 0;
                // IDataParameter BaseStationNetwork
                sqlParameters[i] = new SQLiteParameter( "BaseStationNetwork", DbType.Int32 );
                sqlParameters[i++].Value = _baseStationNetwork;
                // IDataParameter BaseStationCount
                sqlParameters[i] = new SQLiteParameter( "BaseStationCount", DbType.Int32 );
                sqlParameters[i++].Value = _baseStationCount;
                // IDataParameter BaseStationConnection
                sqlParameters[i] = new SQLiteParameter( "BaseStationConnection", DbType.Int32 );
                sqlParameters[i++].Value = _baseStationConnection;
                // IDataParameter UseAdvancedSettings
                sqlParameters[i] = new SQLiteParameter( "UseAdvancedSettings", DbType.Int32 );
                // The flag is written as 1 or 0, and DbLoad reads it back as nonzero meaning true.
                sqlParameters[i++].Value = _useAdvancedSettings ? 1 : 0;

                // IDataParameter EssId
                sqlParameters[i] = new SQLiteParameter( "EssId", DbType.String );
                sqlParameters[i++].Value = _essId;

                // IDataParameter WirelessNetworkKey
                sqlParameters[i] = new SQLiteParameter( "WirelessNetworkKey", DbType.String );
                sqlParameters[i++].Value = _wirelessNetworkKey;

                // IDataParameter SettingsCompleted
                sqlParameters[i] = new SQLiteParameter( "SettingsCompleted", DbType.Int32 );
                sqlParameters[i++].Value = _settingsCompleted ? 1 : 0;

                return sqlParameters;
            }
        }

        protected override IDataParameter[] SelectSqlParameters
        {
            get
            {
                //no parameters are required
                var parameters = new IDataParameter[0];

                return parameters;
            }
        }

        protected override IDataParameter[] DeleteSqlParameters
        {
            get
            {
                //no parameters are required
                var parameters = new IDataParameter[0];

                return parameters;
            }
        }

    }
}
