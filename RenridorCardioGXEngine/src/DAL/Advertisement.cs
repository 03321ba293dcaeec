/*
 * Maps a slide-show picture, tied to one session, onto a row of the SQLite Advertisement table.
 * The StoredEntity base class drives persistence: its Load, Save and Delete read the SQL text and
 * parameter arrays defined here, and Load calls DbLoad to copy the fetched row into the fields.
 * Each property setter calls Modifying first, which rejects changes to deleted or not-yet-loaded
 * entities. It then calls Modified only when the value really differs, which moves the state to
 * Modified and raises Changed. After a transaction commits, the base class calls
 * OnClassInstanceChanged, which forwards the added, modified or deleted state to the static
 * ClassInstanceChanged handler shared by all advertisements.
 */
namespace Renridor.CardioGX.Engine.DAL
{
    using System;
    using System.Data;
    using System.Data.SQLite;
    using System.IO;
    using Renridor.CardioGX.Engine.Database;

    /// <summary>
    /// Represents an Advertisement
    /// </summary>
    internal class Advertisement : StoredEntity, IAdvertisement
    {
        /// <summary>
        /// Initializes a new instance of the Advertisement class
        /// </summary>
        /// <param name="session">Advertisement's session</param>
        internal Advertisement(SessionType session)
            : base()
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            _session = session;
            _path = string.Empty;
            _orderIndex = 0;
        }

        /// <summary>
        /// Initializes a new instance of the Advertisement class
        /// </summary>
        /// <param name="session">Advertisement's session</param>
        /// <param name="advertisementId">Identifier of the advertisement</param>
        internal Advertisement(SessionType session, long advertisementId)
            : base(advertisementId)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            // Built with an id, the base puts the entity in NotLoaded state, so setters throw
            // until Load succeeds, and the path stays empty until DbLoad fills it.
            _session = session;
            _path = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the Advertisement class
        /// </summary>
        /// <param name="session">Advertisement's session</param>
        /// <param name="path">The image file name with full path</param>
        internal Advertisement(SessionType session, string path)
            : base()
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }
            // An empty path is rejected here as well as null, matching the rule the Path setter
            // enforces later.
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }

            _session = session;
            _path = path;
            _orderIndex = 0;
        }

        /// <summary>
        /// Gets or sets the advertisement's session
        /// </summary>
        public ISessionType Session
        {
            get
            {
                return _session;
            }

            internal set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // This runs before the comparison, so even assigning the same session throws on a
                // deleted entity or one still in NotLoaded state.
                Modifying();
                // Sessions count as the same when their Id values match, so a different instance
                // with an equal Id is not stored and does not mark the entity modified.
                if (_session == null || !Equals(_session.Id, value.Id))
                {
                    _session = value;
                    Modified();
                }
            }
        }

        /// <summary>
        /// Gets or sets the number representing its position in the slide show
        /// </summary>
        internal int OrderIndex
        {
            get
            {
                return _orderIndex;
            }

            set
            {
                // Zero is the lowest allowed slide position, so -1 throws before any state check.
                if (value < 0)
                {
                    throw new ArgumentException("OrderIndex must be equal or greater then zero", "value");
                }

                Modifying();
                if (!Equals(_orderIndex, value))
                {
                    _orderIndex = value;
                    Modified();
                }
            }
        }

        /// <summary>
        /// Gets or sets the path to the advertisement picture
        /// </summary>
        public string Path
        {
            get { return _path; }

            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("value");
                }

                Modifying();
                // string.Equals is ordinal and case-sensitive, so changing "ad.png" to "AD.png"
                // counts as a change and marks the entity Modified.
                if (!string.Equals(_path, value))
                {
                    _path = value;
                    Modified();
                }
            }
        }

        /// <summary>
        /// Gets the Advertisement's file name
        /// </summary>
        public string Name
        {
            // This is derived from Path on every read: a Path of C:\ads\promo.png yields
            // promo.png, and an empty Path yields an empty string.
            get { return System.IO.Path.GetFileName(Path); }
        }

        #region IDatabaseAccess Members

        /// <summary>
        /// OnClassInstanceChanged implementation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="modification"></param>
        protected override void OnClassInstanceChanged(object sender, StoredEntityState modification)
        {
            // The base class calls this only after a transaction that saved or deleted this entity
            // commits. It raises the static handler, so subscribers hear about every Advertisement
            // instance.
            if (ClassInstanceChanged != null)
            {
                ClassInstanceChanged(sender, new EventArgs<StoredEntityState>(modification));
            }
        }

        /// <summary>
        /// DbLoad implementation
        /// </summary>
        /// <param name="loadedValues"></param>
        /// <param name="properties"></param>
        protected override void DbLoad(DataRow loadedValues, SelectCommands.SelectPropertiesEnum properties)
        {
            if (loadedValues == null)
            {
                throw new ArgumentNullException("loadedValues");
            }

            try
            {
                _id = (long)loadedValues[PrimaryKeyName];
                _path = (string)loadedValues["FileName"];
                // A database NULL becomes slide position 0, and a non-null value must be boxed as
                // Int32 or the cast fails.
                _orderIndex = loadedValues.IsNull("Order_Index") ? 0 : (int)loadedValues["Order_Index"];
            }
            catch (Exception ex)
            {
                // A failed cast or missing column surfaces as a database exception, which Load
                // logs and wraps in a DAL exception.
                throw new Team2EngineDatabaseException("Can't DbLoad Advertisement", ex);
            }
        }

        #endregion
        #region StoredEntity implementation

        protected override string PrimaryKeyName
        {
            // This name is used both as the parameter name and in the SQL text, so it must match
            // the @Advertisement_ID placeholder.
            get { return "Advertisement_ID"; }
        }

        protected override IDataParameter[] SelectSqlParameters
        {
            get
            {
                // Select needs a saved id, which comes from the id constructor or from a
                // successful insert.
                if (_id == null)
                {
                    throw new Team2EngineDatabaseException("Can't select Advertisement. Id is null.");
                }

                IDataParameter[] selectSqlParams = new IDataParameter[1];
                selectSqlParams[0] = new SQLiteParameter(PrimaryKeyName, DbType.Int64);
                selectSqlParams[0].Value = _id;

                return selectSqlParams;
            }
        }

        protected override string SelectSql
        {
            get
            {
                return "SELECT Advertisement_ID,SessionType_ID,FileName,Order_Index FROM Advertisement" +
                    " WHERE Advertisement_ID = @Advertisement_ID;";
            }
        }

        protected override CommandType SelectCommandType
        {
            get { return CommandType.Text; }
        }

        protected override IDataParameter[] InsertSqlParameters
        {
            get
            {
                // The foreign key comes from the session's Id, so the session must itself be saved
                // before this advertisement is inserted.
                if (_session == null || _session.Id == null)
                {
                    throw new Team2EngineDatabaseException("Can't insert Advertisement. Session is null or doesn't have an Id.");
                }

                IDataParameter[] insertSqlParams = new SQLiteParameter[3];
                // ix is read before it is incremented: the first pair fills index 0, the next
                // index 1 and the last index 2, leaving ix at 3, the array length.
                int ix = 0;
                insertSqlParams[ix] = new SQLiteParameter("SessionType_ID", DbType.Int64);
                insertSqlParams[ix++].Value = _session.Id;
                insertSqlParams[ix] = new SQLiteParameter("FileName", DbType.String);
                insertSqlParams[ix++].Value = _path;
                insertSqlParams[ix] = new SQLiteParameter("Order_Index", DbType.Int32);
                insertSqlParams[ix++].Value = _orderIndex;

                return insertSqlParams;
            }
        }

        protected override string InsertSql
        {
            get
            {
                // Save appends a last_insert_rowid() query to this text and stores the returned
                // value as the new id.
                return "INSERT INTO Advertisement(SessionType_ID,FileName,Order_Index) VALUES(@SessionType_ID,@FileName,@Order_Index);";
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
                if (_id == null)
                {
                    throw new Team2EngineDatabaseException("Can't update Advertisement. Id is null.");
                }
                if (_session == null || _session.Id == null)
                {
                    throw new Team2EngineDatabaseException("Can't update Advertisement. Session is null or doesn't have an Id.");
                }

                // This follows the same post-increment pattern as the insert, with the key at
                // index 0 and the three columns at indexes 1 to 3.
                IDataParameter[] updateSqlParams = new SQLiteParameter[4];
                int ix = 0;
                updateSqlParams[ix] = new SQLiteParameter(PrimaryKeyName, DbType.Int64);
                updateSqlParams[ix++].Value = _id.Value;
                updateSqlParams[ix] = new SQLiteParameter("SessionType_ID", DbType.Int64);
                updateSqlParams[ix++].Value = _session.Id;
                updateSqlParams[ix] = new SQLiteParameter("FileName", DbType.String);
                updateSqlParams[ix++].Value = _path;
                updateSqlParams[ix] = new SQLiteParameter("Order_Index", DbType.Int32);
                updateSqlParams[ix++].Value = _orderIndex;

                return updateSqlParams;
            }
        }

        protected override string UpdateSql
        {
            get
            {
                // The tab between UPDATE and the table name acts as ordinary whitespace in the
                // SQL.
                return "UPDATE"
                    + "\tAdvertisement"
                    + " SET SessionType_ID = @SessionType_ID,FileName = @FileName,Order_Index = @Order_Index"
                    + " WHERE Advertisement_ID = @Advertisement_ID;";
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
                // Delete reads these parameters before it checks the id, and outside its try
                // block. An Advertisement with no id therefore makes Delete throw this exception
                // without the DAL wrapping.
                if (_id == null)
                {
                    throw new Team2EngineDatabaseException("Can't delete Advertisement. Id is null.");
                }

                IDataParameter[] deleteSqlParams = new IDataParameter[1];
                deleteSqlParams[0] = new SQLiteParameter(PrimaryKeyName, DbType.Int64);
                deleteSqlParams[0].Value = _id.Value;

                return deleteSqlParams;
            }
        }

        protected override string DeleteSql
        {
            get { return "DELETE FROM Advertisement WHERE Advertisement_ID = @Advertisement_ID;"; }
        }

        protected override CommandType DeleteCommandType
        {
            get { return CommandType.Text; }
        }

        protected override IDatastorable[] Components
        {
            // There are no sub-entities, so Load, Save and Delete skip their component loops when
            // this is null.
            get { return null; }
        }

        #endregion

        #region Overrides

        public override bool Equals(object obj)
        {
            Advertisement staffPicture = obj as Advertisement;
            if (staffPicture == null)
            {
                return false;
            }

            // Unsaved advertisements match only themselves. Once both have ids, equality is by id
            // alone, whereas the base class also compares _removed and the exact type.
            if (_id == null && staffPicture._id == null)
            {
                return ReferenceEquals(this, staffPicture);
            }

            return Equals(this._id, staffPicture._id);
        }

        public override string ToString()
        {
            // A null session prints as an empty field, and the text ends with a newline.
            return string.Format("AdvertisementPicture: SessionId: {0} Path: {1} OrderIndex: {2}\n",
                _session == null ? (int?)null : _session.Id, this._path, this._orderIndex);
        }

        public override int GetHashCode()
        {
            // The base returns the id when one exists and the object hash otherwise, which keeps
            // equal saved advertisements hashing alike.
            return base.GetHashCode();
        }

        #endregion

        #region Static Members

        /// <summary>
        /// This handler is shared by all Advertisement instances: plain assignment replaces
        /// whatever handler was set before, while += adds to it.
        /// </summary>
        public static EventHandler<EventArgs<StoredEntityState>> ClassInstanceChanged;

        #endregion

        #region Vars

        /// <summary>
        /// The session this advertisement is applied to
        /// </summary>
        private ISessionType _session;

        /// <summary>
        /// The path to the advertisement
        /// </summary>
        private string _path;

        /// <summary>
        /// The slide show order index
        /// </summary>
        private int _orderIndex;

        #endregion
    }
}
