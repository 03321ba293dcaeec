/*
 * Manages a single SQLite connection for the engine as a lazily created singleton and runs
 * commands only inside transactions that it hands out. The constructor opens one connection,
 * switches on foreign keys, installs the main and hardware schemas and, for file databases,
 * attaches the hardware file. BeginTransaction takes that connection out of the stack and wraps it
 * in a Transaction. Callers pass that Transaction to the Execute methods, then give the connection
 * back through CommitTransaction or RollbackTransaction. One static lock serializes singleton
 * creation, every command and every transaction change, and a one-slot semaphore makes later
 * BeginTransaction callers wait until the connection is returned.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Threading;
using Renridor.CardioGX.Engine.Diagnostics;
using Renridor.CardioGX.Engine.Installer;
using Renridor.CardioGX.Settings;
using Renridor.CardioGX.Engine.DAL;
using System.IO;
using System.Diagnostics;

namespace Renridor.CardioGX.Engine.Database
{
    /// <summary>
    /// The purpose of DatabaseManager to provide connection and interaction with SQLite Database
    /// </summary>
    internal sealed class DatabaseManager : IDisposable
    {
        private bool _disposed;
        /// <summary>
        /// Volatile so the unlocked null check in Instance sees a fully published object. Dispose
        /// and CloseAllConnections set it back to null so the next Instance access builds a fresh
        /// manager.
        /// </summary>
        private static volatile DatabaseManager _instance;
        private string _connectionString;
        private string _databaseName;
        private string _hwDatabaseName;
        /// <summary>
        /// Holds the idle connection or connections. InitConnection pushes one connection,
        /// BeginTransaction pops it, and commit or rollback pushes it back, so an empty stack means
        /// a transaction owns the connection.
        /// </summary>
        private volatile Stack<DbConnection> _connectionPool;
        /// <summary>
        /// Transactions started by BeginTransaction and not yet committed or rolled back, in the
        /// order they were started. The Transaction property reads the last entry, and commit and
        /// rollback refuse any transaction not in this list.
        /// </summary>
        private volatile List<Transaction> _transactionPool;
        /// <summary>
        /// Static, so this one lock guards singleton creation in Instance, disposal, each Execute
        /// call and each transaction change, all across instances.
        /// </summary>
        private static object _syncRoot = new object();
        /// <summary>
        /// Created only at the end of the constructor with one slot. BeginTransaction waits on it
        /// and the commit and rollback paths release it.
        /// </summary>
        private Semaphore _connectionPoolSemaphore;

        /// <summary>
        /// True only when the running application is the session tool. Then both schemas live in a
        /// memory database that exists only as long as its connection.
        /// </summary>
        private bool _createDbInMemory;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseManager"/> class.
        /// </summary>
        private DatabaseManager()
        {
            // This flag picks the connection string below and decides whether directories are
            // created and the hardware database is attached.
            _createDbInMemory = (MMU.Application == MMU.CardioGXApplication.SessionTool);
            _connectionPool = new Stack<DbConnection>();
            _transactionPool = new List<Transaction>();
            // The data source is taken from the configured string even in memory mode, because the
            // installer is always given this name.
            _databaseName = new SQLiteConnectionStringBuilder(CardioGXSettingsService.Settings.ConnectionString).DataSource;
            _hwDatabaseName = Path.Combine(CardioGXSettingsService.Settings.AppDataDirectory, "hardware.db");
            if (_createDbInMemory)
            {
                // ":memory:" gives a database that is private to the one connection opened on it.
                // New=True and Version=3 are options of the SQLite ADO.NET provider.
                _connectionString = "Data Source=:memory:;New=True;UTF8Encoding=True;Version=3";
            }
            else
            {
                _connectionString = CardioGXSettingsService.Settings.ConnectionString;
            }

            if (!_createDbInMemory)
            {
                // Only file databases need their folder to exist before the first Open.
                DatabaseInstaller.CreateDatabaseDirectories(_databaseName);
            }

            // Must run before the Peek calls below, because Peek on an empty Stack throws
            // InvalidOperationException.
            InitConnection();

            // The final argument is true only for the main schema and false for the hardware
            // schema.
            DatabaseInstaller.InstallDatabase((SQLiteConnection)_connectionPool.Peek(), _databaseName, _createDbInMemory, true);
            if (_createDbInMemory)
            {
                // In memory mode a second connection would see a separate empty database, so the
                // hardware schema is installed on the same pooled connection.
                DatabaseInstaller.InstallDatabase(
                    (SQLiteConnection)_connectionPool.Peek(),
                    _hwDatabaseName, _createDbInMemory, false);
            }
            else
            {
                // Copies every setting of the main connection string and swaps only the data
                // source, so the hardware file opens with the same options.
                SQLiteConnectionStringBuilder hwConnectionString = new SQLiteConnectionStringBuilder(_connectionString);
                hwConnectionString.DataSource = _hwDatabaseName;
                // A short-lived connection is used to install the hardware schema in its own file.
                // It is closed before the attach below.
                SQLiteConnection connHW = new SQLiteConnection(hwConnectionString.ConnectionString);
                connHW.Open();
                DatabaseInstaller.InstallDatabase(connHW, _hwDatabaseName, _createDbInMemory, false);
                connHW.Close();
                // After this attach, queries on the pooled connection can reach hardware tables
                // through the Hardware schema name.
                AttachHardwareDatabase((SQLiteConnection)_connectionPool.Peek(), _hwDatabaseName);
            }

            // If any earlier step throws, the constructor never gets here. Instance then logs and
            // rethrows, and _instance stays null, so the next access tries again.
            _connectionPoolSemaphore = new Semaphore(1, 1);
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Returns an instance of <see cref="DatabaseManager"/> class
        /// </summary>
        public static DatabaseManager Instance
        {
            get
            {
                // Double-checked locking. The outer check avoids taking the lock once the instance
                // exists, and the inner check stops two threads that both saw null from building
                // two managers.
                if (_instance == null)
                {
                    lock (_syncRoot)
                    {
                        if (_instance == null)
                        {
                            try
                            {
                                _instance = new DatabaseManager();
                            }
                            catch
                            {
                                // Logs and rethrows the original exception so the caller sees the
                                // real failure cause.
                                Logger.TraceInformation("Couldn't create DatabaseManager instance");
                                throw;
                            }
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Returns the most recently started transaction or null if there is none
        /// </summary>
        public Transaction Transaction
        {
            get
            {
                // Taken so the count check and the index read see the same list while another
                // thread may be adding or removing.
                lock (_syncRoot)
                {
                    if (_transactionPool.Count < 1)
                    {
                        return null;
                    }
                    // The last element is the most recently started transaction because
                    // BeginTransaction appends with Add.
                    return _transactionPool[_transactionPool.Count - 1];
                }
            }
        }

        #endregion Properties

        #region IDisposable region

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Dispose all managed and unmanaged resources.

            Dispose(true);

            // Take yourself off the Finalization queue
            // to prevent finalization code for this object
            // from executing a second time.

            GC.SuppressFinalize(this);
        }

        // If disposing equals true, the method has been called directly
        // or indirectly by a user's code and the connection pool is released.
        private void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!_disposed)
            {
                // The flag is checked again under the lock so two threads cannot both dispose the
                // pool.
                lock (_syncRoot)
                {
                    if (!_disposed)
                    {
                        if (disposing)
                        {
                            try
                            {
                                // Errors inside each single Dispose are logged there and skipped.
                                // Only an exception escaping the loops reaches the catch below,
                                // and that one is rethrown after logging.
                                DisposeConnectionPool();
                            }
                            catch (Exception ex)
                            {
                                Logger.HandleException(ex);
                                throw;
                            }
                            finally
                            {
                                // Runs whether or not disposal succeeded, so a later Instance
                                // access always creates a new manager.
                                _instance = null;
                            }
                        }
                    }
                }
            }
            // Set on every call, including when disposing is false, so later calls do nothing.
            _disposed = true;
        }

        #endregion IDisposable region

        #region Private methods

        void OnDatabaseStateChanged(object sender, StateChangeEventArgs e)
        {
            // The raw state values are cast to ConnectionState so the log shows names such as
            // Closed and Open rather than numbers.
            Logger.TraceInformation(String.Format("Database status has changed from {0} to {1}", ((ConnectionState)e.OriginalState).ToString(), ((ConnectionState)e.CurrentState).ToString()));
        }

        /// <summary>
        /// Attach separate hardware db to already installed 
        /// default db.
        /// </summary>
        /// <param name="connection">SQL connection</param>
        /// <param name="hwDatabaseName">database hardware file name</param>
        private void AttachHardwareDatabase(SQLiteConnection connection, string hwDatabaseName)
		{
            using (SQLiteCommand command = connection.CreateCommand())
			{
                // The path is placed inside a single-quoted SQL literal, so each quote in it is
                // doubled. For example a folder named O'Data becomes O''Data in the command text.
                string attachCommand = string.Format("ATTACH DATABASE '{0}' AS Hardware;", hwDatabaseName.Replace("'", "''"));
                command.CommandText = attachCommand;
				command.CommandType = CommandType.Text;
				command.ExecuteNonQuery();
			}
		}

        /// <summary>
        /// Enforce the foreign key constraints in the current connection
        /// </summary>
        /// <param name="connection">Database connection to the database</param>
        private void EnableForeignKeysPragma(SQLiteConnection connection)
        {
            // SQLite turns foreign key enforcement off by default and the setting applies to one
            // connection only, so it has to be run on each new connection.
            using (SQLiteCommand command = connection.CreateCommand())
            {
                //Pragma to turn on foreign key cascade deletion
                command.CommandText = "PRAGMA foreign_keys = ON;";
                command.CommandType = CommandType.Text;
                command.ExecuteNonQuery();
            }
        }

        #endregion Private methods

        #region Internal database engine methods

        /// <summary>
        /// Open necessary connections for database manager
        /// </summary>
        private void InitConnection()
        {
            // Checked first so a missing setting gives a clear engine exception rather than a
            // provider error from the constructor or Open.
            if (String.IsNullOrEmpty(_connectionString))
                throw new Team2EngineDatabaseException("Connection string is empty",
                                                        new InvalidOperationException());
            try
            {
                SQLiteConnection connection = new SQLiteConnection(_connectionString);
				connection.Open();

                EnableForeignKeysPragma(connection);
                // The count is read before the push, so the first connection is logged as #0.
                Trace.TraceInformation("Open Database connection #" + _connectionPool.Count);
                _connectionPool.Push(connection);
            }
            catch (Exception ex)
            {
                Logger.HandleException(ex);
                // Any provider failure is logged and wrapped, so callers of the constructor only
                // see Team2EngineDatabaseException from this step.
                throw new Team2EngineDatabaseException("Couldn't init connection", ex);
            }
        }

        /// <summary>
        /// Method that releases all the connections form the pool
        /// </summary>
        private void DisposeConnectionPool()
        {
            // Open transactions are disposed before the connections they run on. Each failure is
            // logged and the loop goes on, so one bad item does not stop the rest.
            foreach (Transaction transaction in _transactionPool)
            {
                try
                {
                    if (transaction != null)
                    {
                        transaction.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    Logger.HandleException(ex);
                }
            }

            // The loop variable casts each pooled DbConnection to SQLiteConnection. While a
            // transaction holds the connection the stack is empty, so this loop then disposes
            // nothing.
            foreach (SQLiteConnection connection in _connectionPool)
            {
                try
                {
                    if (connection != null)
                    {
                        connection.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    Logger.HandleException(ex);
                }
            }
        }

        /// <summary>
        /// Method that tries to close all the connections by calling disposing of <see cref="DatabaseManager"/> singleton instance
        /// </summary>
        internal static void CloseAllConnections()
        {
            try
            {
                // The unlocked check avoids taking the lock when nothing exists, and the check
                // under the lock covers a manager disposed meanwhile by another thread.
                if (_instance != null)
                {
                    lock (_syncRoot)
                    {
                        if (_instance != null)
                        {
                            // Dispose already clears _instance in its finally block. Clearing it
                            // here as well also covers the case where Dispose threw.
                            _instance.Dispose();
                            _instance = null;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed here, so this method never throws. The commit,
                // rollback and begin error paths depend on that when they call it.
                Logger.HandleException(ex);
            }
        }

        #endregion Internal database engine methods

        #region Database Calls

        /// <summary>
        /// Allows to execute simple queries and procedures which doesn't return a value
        /// </summary>
        /// <param name="externalTransaction">Transaction object with connection and opened transaction</param>
        /// <param name="commandText">Procedure name or query itself</param>
        /// <param name="commandType">Type of the <paramref name="commandText"/> parameter</param>
        /// <param name="procedureParameters">Parameters for procedure or query</param>
        internal void ExecuteNonQueryCommand(Transaction externalTransaction, string commandText, CommandType commandType, IDataParameter[] procedureParameters)
        {
            // All three Execute methods check their input in the same order. A missing transaction
            // or connection and an empty command text are wrapped in Team2EngineDatabaseException,
            // while a null parameter array throws a plain ArgumentNullException. An empty array is
            // accepted.
            if ((externalTransaction == null) || (externalTransaction.Connection == null))
            {
                throw new Team2EngineDatabaseException("Couldn't execute DB command", new ArgumentNullException("externalTransaction"));
            }

            if (procedureParameters == null)
            {
                throw new ArgumentNullException("procedureParameters");
            }

            if (String.IsNullOrEmpty(commandText))
            {
                throw new Team2EngineDatabaseException("Couldn't execute DB command", new ArgumentNullException("commandText"));
            }

            // Commands are serialized with commit, rollback and the other Execute methods, so a
            // transaction cannot be finished while a command runs on its connection.
            lock (_syncRoot)
            {
                using (SQLiteCommand command = (SQLiteCommand)externalTransaction.Connection.CreateCommand())
                {
                    try
                    {
                        // The command is bound to the caller's transaction, so its changes take
                        // effect only when that transaction is committed.
                        command.Transaction = (SQLiteTransaction)externalTransaction.SqlTransaction;
                        command.CommandType = commandType;
                        command.CommandText = commandText;

                        foreach (IDataParameter param in procedureParameters)
                        {
                            command.Parameters.Add(param);
                        }
                        // Prepare runs after all parameters are added. Any error here or in
                        // execution is logged and rethrown wrapped, with the command text in the
                        // message.
                        command.Prepare();
                        command.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        Logger.HandleException(ex);
                        throw new Team2EngineDatabaseException("Couldn't execute DB command " + commandText, ex);
                    }
                    finally
                    {
                        if (command != null)
                        {
                            // Clearing the collection before the command is disposed removes the
                            // caller's parameter objects from it.
                            command.Parameters.Clear();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Allows to execute scalar queries which return single value
        /// </summary>
        /// <param name="externalTransaction">Transaction object with connection and opened transaction</param>
        /// <param name="commandText">Procedure name or query itself</param>
        /// <param name="commandType">Type of the <paramref name="commandText"/> parameter</param>
        /// <param name="procedureParameters">Parameters for procedure or query</param>
        internal object ExecuteScalarQueryCommand(Transaction externalTransaction, string commandText, CommandType commandType, IDataParameter[] procedureParameters)
        {
            if ((externalTransaction == null) || (externalTransaction.Connection == null))
            {
                throw new Team2EngineDatabaseException("Couldn't execute DB command", new ArgumentNullException("externalTransaction"));
            }

            if (procedureParameters == null)
                throw new ArgumentNullException("procedureParameters");

            if (String.IsNullOrEmpty(commandText))
                throw new Team2EngineDatabaseException("Couldn't execute DB command", new ArgumentNullException("commandText"));

            // Same checks, locking and transaction binding as ExecuteNonQueryCommand, only the
            // execution call differs.
            lock (_syncRoot)
            {
                using (SQLiteCommand command = (SQLiteCommand)externalTransaction.Connection.CreateCommand())
                {
                    try
                    {
                        command.Transaction = (SQLiteTransaction)externalTransaction.SqlTransaction;
                        command.CommandType = commandType;
                        command.CommandText = commandText;

                        foreach (IDataParameter param in procedureParameters)
                        {
                            command.Parameters.Add(param);
                        }
                        command.Prepare();
                        // Returns the first column of the first row, or null when the query yields
                        // no rows. The finally block still clears the parameters before the value
                        // reaches the caller.
                        return command.ExecuteScalar();
                    }
                    catch (Exception ex)
                    {
                        Logger.HandleException(ex);
                        throw new Team2EngineDatabaseException("Couldn't execute DB command " + commandText, ex);
                    }
                    finally
                    {
                        if (command != null)
                        {
                            command.Parameters.Clear();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Allows to execute queries and procedures which select data
        /// </summary>
        /// <param name="externalTransaction">Transaction object with connection and opened transaction</param>
        /// <param name="commandText">Procedure name or query itself</param>
        /// <param name="commandType">Type of the <paramref name="commandText"/> parameter</param>
        /// <param name="procedureParameters">Parameters for procedure or query</param>

        internal DataSet ExecuteDataReaderCommand(Transaction externalTransaction, string commandText, CommandType commandType, IDataParameter[] procedureParameters)
        {
            if ((externalTransaction == null) || (externalTransaction.Connection == null))
            {
                throw new Team2EngineDatabaseException("Couldn't execute DB command", new ArgumentNullException("externalTransaction"));
            }

            if (procedureParameters == null)
                throw new ArgumentNullException("procedureParameters");

            if (String.IsNullOrEmpty(commandText))
                throw new Team2EngineDatabaseException("Couldn't execute DB command", new ArgumentNullException("commandText"));

            // Same checks, locking and transaction binding as the other two Execute methods, but
            // all rows are loaded into memory before the lock is released.
            lock (_syncRoot)
            {
                using (SQLiteCommand command = (SQLiteCommand)externalTransaction.Connection.CreateCommand())
                {
                    try
                    {
                        command.Transaction = (SQLiteTransaction)externalTransaction.SqlTransaction;
                        command.CommandType = commandType;
                        command.CommandText = commandText;


                        foreach (IDataParameter param in procedureParameters)
                        {
                            command.Parameters.Add(param);
                        }
                        command.Prepare();

                        // The adapter runs the prepared command and Fill adds one DataTable per
                        // result set. The DataSet is fully filled before it is returned, so no
                        // open reader outlives the call.
                        SQLiteDataAdapter adapter = new SQLiteDataAdapter(command);
                        DataSet dataSet = new DataSet();
                        adapter.Fill(dataSet);
                        return dataSet;
                    }
                    catch (Exception ex)
                    {
                        Logger.HandleException(ex);
                        throw new Team2EngineDatabaseException("Couldn't execute DataReader command " + commandText, ex);
                    }
                    finally
                    {
                        if (command != null)
                        {
                            command.Parameters.Clear();
                        }
                    }
                }
            }
        }

        #endregion Database Calls

        #region Transactioning
        /// <summary>
        /// Creates transaction object and add it to pool
        /// </summary>
        /// <returns>Object with connection and opened transaction</returns>
        internal Transaction BeginTransaction()
        {
            // Only one connection is ever pooled, so the semaphore lets a single transaction run
            // at a time and other callers block here. A caller waits at most 300000 ms (5 minutes)
            // before this throws; the slot is given back by CommitTransaction or
            // RollbackTransaction, or below if the connection fails to start the transaction.
            if (!_connectionPoolSemaphore.WaitOne(300000, true))
            {
                // On timeout nothing was acquired, so there is nothing to release. The message
                // includes the number of transactions still open.
                throw new Team2EngineException("Couldn't start a new transaction. There are no free Database connections. Opened transactions count: " + _transactionPool.Count);
            }

            lock (_syncRoot)
            {
                DbConnection connection = null;
                try
                {
                    // If the stack is empty, Peek throws InvalidOperationException, which the
                    // first catch below handles.
                    connection = _connectionPool.Peek();
                    if (connection == null)
                        throw new InvalidOperationException("Couldn't start a new transaction. Connection is null");

                    // Popping hands the connection to the new transaction. It goes back on the
                    // stack only through commit, rollback, or the general catch below.
                    connection = _connectionPool.Pop();

                    DbTransaction dbtransaction = connection.BeginTransaction();

                    if (dbtransaction == null)
                        throw new InvalidOperationException("Couldn't start a new transaction. Transaction is null");

                    Transaction transaction = new Transaction(dbtransaction);
                    // The transaction is registered only after BeginTransaction succeeded, so
                    // commit and rollback accept only transactions created here.
                    _transactionPool.Add(transaction);
                    return transaction;
                }
                catch (InvalidOperationException)
                {
                    // CloseAllConnections never throws and disposes the whole manager. Because the
                    // lock allows re-entry, it can run while this thread still holds _syncRoot.
                    CloseAllConnections();
                    throw;
                }
                catch (SqlException ex)
                {
                    Logger.HandleException(ex);
                    throw new Team2EngineDatabaseException("Couldn't start transaction", ex);
                }
                catch (Exception ex)
                {
                    Logger.HandleException(ex);
                    // The connection is put back only if it was popped and is not already on the
                    // stack. The semaphore is released in the same step, so the slot and the
                    // connection are returned together.
                    if (connection != null && !_connectionPool.Contains(connection))
                    {
                        _connectionPool.Push(connection);
                        _connectionPoolSemaphore.Release();
                    }
                    throw;
                }
            }
        }


        /// <summary>
        /// Commits transaction defined in the parameter
        /// </summary>
        /// <param name="transaction">Object with connection and opened transaction</param>
        public void CommitTransaction(Transaction transaction)
        {
            // Checked before taking the lock. A transaction already committed or rolled back is no
            // longer in the pool, so a second commit fails at the check below.
            if (transaction == null)
            {
                throw new Team2EngineDatabaseException("Couldn't commit transaction", new ArgumentNullException("transaction"));
            }

            lock (_syncRoot)
            {
                if (!_transactionPool.Contains(transaction))
                {
                    throw new Team2EngineDatabaseException("Transaction isn't found in TransactionPool");
                }

                try
                {
                    if (transaction.Connection != null)
                    {
                        // The connection is returned and the transaction removed before Commit
                        // runs. That way a failing commit still leaves the connection back in the
                        // pool.
                        _connectionPool.Push(transaction.Connection);
                        _transactionPool.Remove(transaction);
                        // Only after a successful commit is the slot released on this path. The
                        // two catch blocks below release it when commit throws
                        // InvalidOperationException or SQLiteException.
                        transaction.Commit();

                        _connectionPoolSemaphore.Release();
                    }
                }
                catch (InvalidOperationException e)
                {
                    Logger.HandleException(e);
                    _connectionPoolSemaphore.Release();
                    throw new Team2EngineDatabaseException("Couldn't commit closed transaction", e);
                }
                catch (SQLiteException ex)
                {
                    Logger.HandleException(ex);
                    _connectionPoolSemaphore.Release();
                    throw new Team2EngineDatabaseException("Couldn't commit transaction", ex);
                }
                catch (SqlException ex)
                {
                    Logger.TraceInformation("Critical exception occured during commiting transaction: " + ex.ToString());
                    Logger.HandleException(ex);

                    //disconnect and try to reconnect
                    Logger.TraceInformation("Try to reconnect SqlConnections");
                    CloseAllConnections();
                    return;
                }
                finally
                {
                    // Runs on every path, including the early return, so the wrapper is always
                    // disposed once the commit attempt ends.
                    transaction.Dispose();
                }
            }
        }

        /// <summary>
        /// Rollbacks transaction defined in the parameter
        /// </summary>
        /// <param name="transaction">Object with connection and opened transaction</param>
        public void RollbackTransaction(Transaction transaction)
        {
            // Unlike commit, the null check here is made inside the lock.
            lock (_syncRoot)
            {
                if (transaction == null)
                {
                    throw new Team2EngineDatabaseException("Couldn't rollback transaction", new ArgumentNullException("transaction"));
                }

                if (!_transactionPool.Contains(transaction))
                {
                    throw new Team2EngineDatabaseException("Transaction isn't found in TransactionPool");
                }

                try
                {
                    if (transaction.Connection != null)
                    {
                        // Same order as commit: the connection is back in the pool and the
                        // transaction is off the list before Rollback runs.
                        _connectionPool.Push(transaction.Connection);
                        _transactionPool.Remove(transaction);
                        transaction.Rollback();

                        _connectionPoolSemaphore.Release();
                    }
                }
                catch (InvalidOperationException e)
                {
                    Logger.HandleException(e);
                    _connectionPoolSemaphore.Release();
                    // A rollback on a transaction that is already closed is reported to the caller
                    // after the slot is released.
                    throw new Team2EngineDatabaseException("Couldn't rollback closed transaction", e);
                }
                catch (SQLiteException ex)
                {
                    Logger.HandleException(ex);
                    // A SQLiteException during rollback is logged and the slot released, but no
                    // exception reaches the caller, unlike commit.
                    _connectionPoolSemaphore.Release();
                }
                catch (SqlException ex)
                {
                    Logger.TraceInformation("Looks like something awful with SqlConnection has happend");
                    Logger.HandleException(ex);

                    //disconnect and try to reconnect
                    Logger.TraceInformation("Try to reconnect SqlConnections");
                    // As in commit, a SqlException disposes the manager and returns quietly.
                    CloseAllConnections();

                    return;
                }
                finally
                {
                    // The wrapper is disposed on every path once the rollback attempt ends.
                    transaction.Dispose();
                }
            }
        }
        #endregion Transactioning


        /// <summary>
        /// Create an object that implements database operations. Ensures that all database operations sharing the same object will also share the same transactions and datastore connections.
        /// </summary>
        /// <returns></returns>
        public IInternalDatastoreSession CreateDatastoreSession()
        {
            // Each call returns a new DatastoreSession object that uses this manager instance.
            return new DatastoreSession(this);
        }
    }

}
