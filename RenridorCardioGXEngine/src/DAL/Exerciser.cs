/*
 * Maps one row of the Exerciser table to an in-memory entity that the StoredEntity base class can
 * select, insert, update and delete. The constructors fill the fields with placeholders or with
 * caller values, and each property setter wraps a change in Modifying and Modified calls. DbLoad
 * copies a selected DataRow into the fields. The SQL text and parameter arrays below give the base
 * class the statements it runs, and the parameter names must stay in step with the @ placeholders
 * and with the column names that DbLoad reads. Components hands the participant collection to the
 * base class, and equality is decided by id, or by reference while both exercisers are unsaved.
 */
namespace Renridor.CardioGX.Engine.DAL
{
    using System;
    using System.Data;
    using System.Data.SQLite;

    using Renridor.CardioGX.Engine.Database;
    using Renridor.CardioGX.Engine.DAL.SelectCommands;

    /// <summary>
    /// Describes the Exerciser Entity.
    /// </summary>
    internal class Exerciser : StoredEntity, IExerciser
    {
        #region PROPERTY STORAGE

        private string _firstName;
        private string _lastName;
        private string _nickname;
        /// <summary>
        /// Written as DbType.Int32 and read back by unboxing an Int32 and casting to the enum, so
        /// the column holds the enum's integer value.
        /// </summary>
        private ExerciserGender _gender;
        /// <summary>
        /// Persisted as an integer column: 1 or 0 on write, and any non-zero integer reads back as
        /// true.
        /// </summary>
        private bool _pptAccountEnabled;
        private string _pptAccount;
        private string _email;
        private int _hrMax;
        private int _age;
        /// <summary>
        /// Weight and height are doubles in memory but are written as DbType.Single and read back
        /// by unboxing a Single, so a value that has been round-tripped through the database keeps
        /// only single precision.
        /// </summary>
        private double _weight;
        private double _height;
        private int _anaerobicThreshold;
        /// <summary>
        /// Created in every constructor with this entity as owner, so it is never null after
        /// construction; it is exposed read-only through ParticipantedSessions and returned from
        /// Components.
        /// </summary>
        private SessionParticipantCollection _participandedSessions;

        #endregion

        #region EVENTS

        /// <summary>
        /// Occurs when an instance of the class is changed.
        /// </summary>
        public static EventHandler<EventArgs<StoredEntityState>> ClassInstanceChanged;

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Builds an unsaved exerciser with no id passed to the base constructor; strings start as
        /// empty rather than null, gender as Male and every number as zero, so the insert
        /// parameters never carry null from these defaults.
        /// </summary>
        internal Exerciser()
        {
            _firstName = string.Empty;
            _lastName = string.Empty;
            _nickname = string.Empty;
            _gender = ExerciserGender.Male;
            _pptAccountEnabled = false;
            _pptAccount = string.Empty;
            _email = string.Empty;
            _hrMax = 0;
            _anaerobicThreshold = 0;
            _age = 0;
            _weight = 0;
            _height = 0;
            _participandedSessions = new SessionParticipantCollection(this);
        }

        /// <summary>
        /// Wraps an existing row key passed to the base; the fields hold the same placeholders as
        /// the parameterless constructor until DbLoad copies the selected row over them.
        /// </summary>
        internal Exerciser(long exerciserId)
            : base(exerciserId)
        {
            _firstName = string.Empty;
            _lastName = string.Empty;
            _nickname = string.Empty;
            _gender = ExerciserGender.Male;
            _pptAccountEnabled = false;
            _pptAccount = string.Empty;
            _email = string.Empty;
            _hrMax = 0;
            _anaerobicThreshold = 0;
            _age = 0;
            _weight = 0;
            _height = 0;
            _participandedSessions = new SessionParticipantCollection(this);
        }

        /// <summary>
        /// Takes every column value from the caller as given, with no range or null checks;
        /// anaerobicThreshold comes before hrMax in the parameter list, the reverse of the field
        /// order, so callers must pass them by position with care.
        /// </summary>
        internal Exerciser(string firstName, string lastName, string nickname, ExerciserGender gender, bool pptAccountEnabled, string pptAccount, string email, int anaerobicThreshold, int hrMax,
                           int age, double weight, double height)
        {
            _firstName = firstName;
            _lastName = lastName;
            _nickname = nickname;
            _gender = gender;
            _pptAccountEnabled = pptAccountEnabled;
            _pptAccount = pptAccount;
            _email = email;
            _hrMax = hrMax;
            _anaerobicThreshold = anaerobicThreshold;
            _age = age;
            _weight = weight;
            _height = height;
            _participandedSessions = new SessionParticipantCollection(this);
        }
        #endregion

        #region PUBLIC PROPERTY

        /// <summary>
        /// First Name.
        /// </summary>
        public string FirstName
        {
            get
            {
                return _firstName;
            }
            set
            {
                // Modifying is called on every assignment, even when the value is unchanged, while
                // Modified is called only after an actual change; static string.Equals compares
                // ordinally and treats two nulls as equal, so setting null over null is not a
                // change.
                Modifying();
                if (!string.Equals(_firstName, value))
                {
                    _firstName = value;
                    Modified();
                }
            }
        }

        /// <summary>
        /// Last Name.
        /// </summary>
        public string LastName
        {
            get
            {
                return _lastName;
            }
            set
            {
                Modifying();
                if (!string.Equals(_lastName, value))
                {
                    _lastName = value;
                    Modified();
                }
            }
        }

        /// <summary>
        /// Nickname.
        /// </summary>
        public string Nickname
        {
            get
            {
                return _nickname;
            }
            set
            {
                Modifying();
                if (!string.Equals(_nickname, value))
                {
                    _nickname = value;
                    Modified();
                }
            }
        }

        /// <summary>
        /// Gender.
        /// </summary>
        public ExerciserGender Gender
        {
            get
            {
                return _gender;
            }
            set
            {
                Modifying();
                // Enum values compare by their underlying integer, so an undefined numeric value
                // assigned here is stored and later persisted as-is.
                if (_gender != value)
                {
                    _gender = value;
                    Modified();
                }
            }
        }

        /// <summary>
        /// PPT account enabled.
        /// </summary>
        public bool PPTAccountEnabled
        {
            get
            {
                return _pptAccountEnabled;
            }
            set
            {
                Modifying();
                // Same pattern as the string setters: Modifying on every assignment, and Modified
                // only when the flag actually flips.
                if (_pptAccountEnabled != value)
                {
                    _pptAccountEnabled = value;
                    Modified();
                }
            }
        }

        /// <summary>
        /// PPT account.
        /// </summary>
        public string PPTAccount
        {
            get
            {
                return _pptAccount;
            }
            set
            {
                Modifying();
                if (!string.Equals(_pptAccount, value))
                {
                    _pptAccount = value;
                    Modified();
                }
            }
        }

        /// <summary>
        /// Email.
        /// </summary>
        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                Modifying();
                if (!string.Equals(_email, value))
                {
                    _email = value;
                    Modified();
                }
            }
        }

        /// <summary>
        /// Pulse max of exerciser.
        /// </summary>
        public int HRMax
        {
            get
            {
                return _hrMax;
            }
            set
            {
                Modifying();
                // No range check is made here; the value is persisted exactly as set, and zero is
                // also the constructor default.
                if (_hrMax != value)
                {
                    _hrMax = value;
                    Modified();
                }
            }
        }

        /// <summary>
        /// Anaerobic threshold of exerciser.
        /// </summary>
        public int AnaerobicThreshold
        {
            get
            {
                return _anaerobicThreshold;
            }
            set
            {
                Modifying();
                if (_anaerobicThreshold != value)
                {
                    _anaerobicThreshold = value;
                    Modified();
                }
            }
        }

        /// <summary>
        /// Age.
        /// </summary>
        public int Age
        {
            get
            {
                return _age;
            }
            set
            {
                Modifying();
                if (_age != value)
                {
                    _age = value;
                    Modified();
                }
            }
        }

        /// <summary>
        /// Weight.
        /// </summary>
        public double Weight
        {
            get
            {
                return _weight;
            }
            set
            {
                Modifying();
                // Doubles compare exactly, so a tiny difference still counts as a change; NaN
                // never equals itself, so assigning NaN triggers Modified on every set.
                if (_weight != value)
                {
                    _weight = value;
                    Modified();
                }
            }
        }

        /// <summary>
        /// Height.
        /// </summary>
        public double Height
        {
            get
            {
                return _height;
            }
            set
            {
                Modifying();
                if (_height != value)
                {
                    _height = value;
                    Modified();
                }
            }
        }

        /// <summary>
        /// Participanted sessions.
        /// </summary>
        public ISessionParticipantCollection ParticipantedSessions
        {
            get
            {
                return _participandedSessions;
            }
        }

        #endregion

        #region PROTECTED PROPERTY

        /// <summary>
        /// <see cref="StoredEntity.OnClassInstanceChanged"/>
        /// </summary>
        protected override void OnClassInstanceChanged(object sender, StoredEntityState modification)
        {
            // The event is static, so each handler hears about every Exerciser instance and must
            // use sender to tell them apart; when no handler is attached, nothing is raised.
            if (ClassInstanceChanged != null)
            {
                ClassInstanceChanged(sender, new EventArgs<StoredEntityState>(modification));
            }
        }

        /// <summary>
        /// <see cref="StoredEntity.Components"/>
        /// </summary>
        protected override IDatastorable[] Components
        {
            get
            {
                // A new array is built on each call, and the participant collection is its only
                // element.
                return new IDatastorable[] { _participandedSessions };
            }
        }
        #endregion

        #region PROTECTED METHODS

        /// <summary>
        /// Load.
        /// </summary>
        protected override void DbLoad(DataRow loadedValues, SelectCommands.SelectPropertiesEnum properties)
        {
            // A missing row is rejected up front, so the catch block below wraps only failures
            // while reading columns.
            if (loadedValues == null)
            {
                throw new ArgumentNullException("loadedValues");
            }

            try
            {
                // Each cast is an exact unbox, so the row must supply Int64 for the key, Int32 for
                // gender, the flag and the integer columns, Single for weight and height, and
                // non-null strings; DBNull or a different numeric type throws, and that error is
                // rewrapped below.
                _id = (Int64)loadedValues[PrimaryKeyName];
                _firstName = (string)loadedValues["Exerciser_First_Name"];
                _lastName = (string)loadedValues["Exerciser_Last_Name"];
                _nickname = (string)loadedValues["Exerciser_Nickname"];
                // The column is unboxed as Int32 first, because unboxing straight to the enum
                // requires the boxed type to match; an integer with no named ExerciserGender
                // member still loads without error.
                _gender = (ExerciserGender)(Int32)loadedValues["Exerciser_Gender"];
                // Zero maps to false and any other value to true; for example, a stored 1 or 5
                // both load as enabled.
                _pptAccountEnabled = (Int32)loadedValues["Exerciser_Ppt_Account_Enabled"] == 0 ? false : true;
                _pptAccount = (string)loadedValues["Exerciser_Ppt_Account"];
                _email = (string)loadedValues["Exerciser_Email"];
                _anaerobicThreshold = (Int32)loadedValues["Exerciser_Anaerobic_Threshold"];
                _hrMax = (Int32)loadedValues["Exerciser_HR_Max"];
                _age = (Int32)loadedValues["Exerciser_Age"];
                // The Single is widened to double on assignment; for example, a stored 72.3f loads
                // as roughly 72.3000030517578.
                _weight = (Single)loadedValues["Exerciser_Weight"];
                _height = (Single)loadedValues["Exerciser_Height"];
            }
            catch (Exception exception)
            {
                // Fields assigned before the failing column keep their new values and later ones
                // keep their old values, so a failed load can leave the entity partly updated.
                throw new Team2EngineDALException("Can't load Exerciser", exception);
            }
        }

        /// <summary>
        /// PRIMARY KEY NAME Gets the primary key name for this entity.
        /// </summary>
        protected override string PrimaryKeyName
        {
            get
            {
                // Used as the column read for the id in DbLoad and as the parameter name in select
                // and delete; it must match the @Exerciser_ID placeholder in SelectSql and
                // DeleteSql.
                return "Exerciser_ID";
            }
        }

        /// <summary>
        /// SELECTCOMMAND PARAMETERS Gets the IDataParameter items used for the [ StoredEntity.SelectSql ].
        /// </summary>
        protected override IDataParameter[] SelectSqlParameters
        {
            get
            {
                // A select needs a key, so an exerciser built without an id cannot be loaded this
                // way.
                if (!_id.HasValue)
                {
                    throw new Team2EngineDALException("Can't select Exerciser. Id is null.");
                }
                SQLiteParameter[] parameters = new SQLiteParameter[1];

                parameters[0] = new SQLiteParameter(PrimaryKeyName, DbType.Int64);
                parameters[0].Value = _id.Value;

                return parameters;
            }
        }

        /// <summary>
        /// SELECT COMMAND Gets the SQL used to select the stored entity.
        /// </summary>
        protected override string SelectSql
        {
            get
            {
                // Selects the key plus all twelve value columns, which are exactly the columns
                // DbLoad reads by name; dropping one here would make DbLoad throw.
                return "SELECT Exerciser_ID,Exerciser_First_Name,Exerciser_Last_Name, Exerciser_Nickname, Exerciser_Gender, Exerciser_Ppt_Account_Enabled, Exerciser_Ppt_Account, "
                    + "Exerciser_Email, Exerciser_Anaerobic_Threshold, Exerciser_HR_Max, Exerciser_Age, Exerciser_Weight, Exerciser_Height FROM Exerciser " + "WHERE Exerciser_ID = @Exerciser_ID;";
            }
        }

        /// <summary>
        /// Gets the CommandType used for the select command.
        /// </summary>
        protected override CommandType SelectCommandType
        {
            get
            {
                return CommandType.Text;
            }
        }

        #region INSERT COMMAND
        /// <summary>
        /// INSERTCOMMAND PARAMETERS Gets the IDataParameter items used for the [ StoredEntity.InsertSql ].
        /// </summary>
        protected override IDataParameter[] InsertSqlParameters
        {
            get
            {
                // Twelve slots, one per value column named in InsertSql; the key column is not
                // part of the insert.
                SQLiteParameter[] parameters = new SQLiteParameter[12];

                // Each pair creates a parameter at index and then sets its value with a
                // post-increment, so the twelve pairs fill slots 0 through 11 exactly; adding a
                // column means enlarging the array and adding a pair.
                Int32 index = 0;

                parameters[index] = new SQLiteParameter("Exerciser_First_Name", DbType.String);
                parameters[index++].Value = _firstName;
                parameters[index] = new SQLiteParameter("Exerciser_Last_Name", DbType.String);
                parameters[index++].Value = _lastName;
                parameters[index] = new SQLiteParameter("Exerciser_Nickname", DbType.String);
                parameters[index++].Value = _nickname;
                parameters[index] = new SQLiteParameter("Exerciser_Gender", DbType.Int32);
                // The enum is assigned directly and the Int32 DbType governs how it is bound,
                // which matches the Int32 unbox in DbLoad.
                parameters[index++].Value = _gender;
                parameters[index] = new SQLiteParameter("Exerciser_Ppt_Account_Enabled", DbType.Int32);
                // Stored as 1 or 0, which DbLoad reads back through its zero test.
                parameters[index++].Value = _pptAccountEnabled == true ? 1 : 0;
                parameters[index] = new SQLiteParameter("Exerciser_Ppt_Account", DbType.String);
                parameters[index++].Value = _pptAccount;
                parameters[index] = new SQLiteParameter("Exerciser_Email", DbType.String);
                parameters[index++].Value = _email;
                parameters[index] = new SQLiteParameter("Exerciser_Anaerobic_Threshold", DbType.Int32);
                parameters[index++].Value = _anaerobicThreshold;
                parameters[index] = new SQLiteParameter("Exerciser_HR_Max", DbType.Int32);
                parameters[index++].Value = _hrMax;
                parameters[index] = new SQLiteParameter("Exerciser_Age", DbType.Int32);
                parameters[index++].Value = _age;
                parameters[index] = new SQLiteParameter("Exerciser_Weight", DbType.Single);
                // The double goes into a Single-typed parameter, which is where the precision loss
                // noted on the field occurs.
                parameters[index++].Value = _weight;
                parameters[index] = new SQLiteParameter("Exerciser_Height", DbType.Single);
                parameters[index++].Value = _height;

                return parameters;
            }
        }

        /// <summary>
        /// <see cref="StoredEntity.InsertSql"/>
        /// </summary>
        protected override string InsertSql
        {
            get
            {
                // Each @ placeholder matches the name of one parameter in InsertSqlParameters; the
                // order of the names does not have to match the order of the array slots.
                return "INSERT INTO Exerciser(Exerciser_First_Name,Exerciser_Last_Name,Exerciser_Nickname,Exerciser_Gender, Exerciser_Ppt_Account_Enabled, Exerciser_Ppt_Account, "
                    + "Exerciser_Email, Exerciser_Anaerobic_Threshold, Exerciser_HR_Max, Exerciser_Age, Exerciser_Weight, Exerciser_Height ) VALUES(@Exerciser_First_Name,"
                    + "@Exerciser_Last_Name,@Exerciser_Nickname,@Exerciser_Gender, @Exerciser_Ppt_Account_Enabled, @Exerciser_Ppt_Account, " + "@Exerciser_Email, "
                    + "@Exerciser_Anaerobic_Threshold, @Exerciser_HR_Max, @Exerciser_Age, @Exerciser_Weight, @Exerciser_Height " + ");";
            }
        }

        /// <summary>
        /// <see cref="StoredEntity.InsertCommandType"/>.
        /// </summary>
        protected override CommandType InsertCommandType
        {
            get
            {
                return CommandType.Text;
            }
        }
        #endregion

        #region UPDATE COMMAND
        /// <summary>
        /// UPDATECOMMAND PARAMETERS Gets the IDataParameter items used for the [ StoredEntity.UpdateSql ].
        /// </summary>
        protected override IDataParameter[] UpdateSqlParameters
        {
            get
            {
                // An update targets a row by key, so an exerciser without an id cannot be updated.
                if (!_id.HasValue)
                {
                    throw new Team2EngineDatabaseException("Can't update Exerciser. Id is null.");
                }
                // Thirteen slots: the key in slot 0 for the WHERE clause, followed by the same
                // twelve value columns as the insert.
                SQLiteParameter[] parameters = new SQLiteParameter[13];

                Int32 index = 0;

                parameters[index] = new SQLiteParameter("Exerciser_ID", DbType.Int64);
                parameters[index++].Value = _id.Value;
                parameters[index] = new SQLiteParameter("Exerciser_First_Name", DbType.String);
                parameters[index++].Value = _firstName;
                parameters[index] = new SQLiteParameter("Exerciser_Last_Name", DbType.String);
                parameters[index++].Value = _lastName;
                parameters[index] = new SQLiteParameter("Exerciser_Nickname", DbType.String);
                parameters[index++].Value = _nickname;
                parameters[index] = new SQLiteParameter("Exerciser_Gender", DbType.Int32);
                parameters[index++].Value = _gender;
                parameters[index] = new SQLiteParameter("Exerciser_Ppt_Account_Enabled", DbType.Int32);
                parameters[index++].Value = _pptAccountEnabled == true ? 1 : 0;
                parameters[index] = new SQLiteParameter("Exerciser_Ppt_Account", DbType.String);
                parameters[index++].Value = _pptAccount;
                parameters[index] = new SQLiteParameter("Exerciser_Email", DbType.String);
                parameters[index++].Value = _email;
                parameters[index] = new SQLiteParameter("Exerciser_Anaerobic_Threshold", DbType.Int32);
                parameters[index++].Value = _anaerobicThreshold;
                parameters[index] = new SQLiteParameter("Exerciser_HR_Max", DbType.Int32);
                parameters[index++].Value = _hrMax;
                parameters[index] = new SQLiteParameter("Exerciser_Age", DbType.Int32);
                parameters[index++].Value = _age;
                parameters[index] = new SQLiteParameter("Exerciser_Weight", DbType.Single);
                parameters[index++].Value = _weight;
                parameters[index] = new SQLiteParameter("Exerciser_Height", DbType.Single);
                parameters[index++].Value = _height;

                return parameters;
            }
        }

        /// <summary>
        /// Gets the SQL used for update command.
        /// </summary>
        protected override string UpdateSql
        {
            get
            {
                // Rewrites every value column, not only the changed ones, on the row matched by
                // @Exerciser_ID.
                return "UPDATE	Exerciser SET "
                    + "Exerciser_First_Name = @Exerciser_First_Name,"
                    + "Exerciser_Last_Name = @Exerciser_Last_Name,"
                    + "Exerciser_Nickname = @Exerciser_Nickname, "
                    + "Exerciser_Gender = @Exerciser_Gender, "
                    + "Exerciser_Ppt_Account_Enabled = @Exerciser_Ppt_Account_Enabled, "
                    + "Exerciser_Ppt_Account = @Exerciser_Ppt_Account, "
                    + "Exerciser_Email = @Exerciser_Email, "
                    + "Exerciser_Anaerobic_Threshold = @Exerciser_Anaerobic_Threshold, "
                    + "Exerciser_HR_Max = @Exerciser_HR_Max, "
                    + "Exerciser_Age = @Exerciser_Age, "
                    + "Exerciser_Weight = @Exerciser_Weight, "
                    + "Exerciser_Height = @Exerciser_Height " + "WHERE Exerciser_ID = @Exerciser_ID;";
            }
        }

        /// <summary>
        /// Gets the CommandType used for the update command.
        /// </summary>
        protected override CommandType UpdateCommandType
        {
            get
            {
                return CommandType.Text;
            }
        }
        #endregion

        #region DELETE COMMAND
        /// <summary>
        /// DELETECOMMAND PARAMETERS Gets the IDataParameter items used for the [ StoredEntity.DeleteSql ].
        /// </summary>
        protected override IDataParameter[] DeleteSqlParameters
        {
            get
            {
                // A delete needs the key of the row to remove.
                if (!_id.HasValue)
                {
                    throw new Team2EngineDALException("Can't delete Exerciser. Id is null.");
                }
                SQLiteParameter[] parameters = new SQLiteParameter[1];

                parameters[0] = new SQLiteParameter(PrimaryKeyName, DbType.Int64);
                parameters[0].Value = _id.Value;

                return parameters;
            }
        }
        /// <summary>
        /// Gets the SQL used for delete command.
        /// </summary>
        protected override string DeleteSql
        {
            get
            {
                // Removes only the Exerciser row; what happens to related participant rows depends
                // on the database schema.
                return "DELETE FROM Exerciser WHERE Exerciser_ID = @Exerciser_ID;";
            }
        }

        /// <summary>
        /// Gets the CommandType used for the delete command.
        /// </summary>
        protected override CommandType DeleteCommandType
        {
            get
            {
                return CommandType.Text;
            }
        }
        #endregion

        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// See <seealso cref="object.Equals(object)"/>.
        /// </summary>
        public override bool Equals(object obj)
        {
            // The `as` cast returns null for null or for any object that is not an Exerciser, and
            // those cases give false.
            Exerciser test = obj as Exerciser;
            if (test == null)
            {
                return false;
            }
            // Two unsaved exercisers are equal only if they are the same object.
            if ((!_id.HasValue) && (!test._id.HasValue))
            {
                return object.ReferenceEquals(this, test);
            }
            // Both saved: equal when the ids match. If one is saved and one is unsaved, the lifted
            // nullable comparison of a value with null gives false.
            return _id == test._id;
        }

        /// <summary>
        /// Gets the hash code.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion
    }
}
