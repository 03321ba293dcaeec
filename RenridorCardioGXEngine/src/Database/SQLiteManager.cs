/*
 * Static helpers that run SQL on a caller-supplied SQLite connection. One static lock serializes
 * both methods across threads. ExecuteUpgradeScript splits a script on GO separators and runs each
 * non-empty piece. ExecuteScalar runs a single command and returns its scalar result. A
 * SQLiteException is logged and rethrown wrapped in Team2EngineDatabaseException; any other
 * exception propagates as is.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Text.RegularExpressions;
using Renridor.CardioGX.Engine.DAL;
using Renridor.CardioGX.Engine.DAL.SelectCommands;
using Renridor.CardioGX.Engine.Diagnostics;

namespace Renridor.CardioGX.Engine.Database
{
    internal static class SQLiteManager
    {
        private static readonly object _syncRoot = new object();

        internal static void ExecuteUpgradeScript( SQLiteConnection dbConnection, string databaseName, string scriptText )
        {
            lock( _syncRoot )
            {
                try
                {
                    // GO, in any case, is a separator when it stands at the start of the text or
                    // after CRLF, and is followed by CRLF, a space or the end. For example,
                    // "CREATE ...\r\nGO\r\nINSERT ..." splits around the GO line into the CREATE
                    // and the INSERT parts.
                    string[] cmdList = Regex.Split( scriptText, "(\r\n|^)GO(\r\n| |$)", RegexOptions.IgnoreCase );

                    using( var command = new SQLiteCommand() )
                    {
						command.Connection = dbConnection;
                        // Each statement gets up to 60 seconds.
                        command.CommandTimeout = 60;
                        command.CommandType = CommandType.Text;

                        foreach( string statement in cmdList )
                        {
                            // Empty pieces are skipped, such as the one produced when the script
                            // begins with GO.
                            if( statement.Length > 0 )
                            {
                                command.CommandText = statement;
                                // The statements run in script order. If one fails, the rest are
                                // not run.
                                command.ExecuteNonQuery();
                            }
                        }
                    }
                }
                catch( SQLiteException exc )
                {
                    Logger.HandleException( exc );

                    throw new Team2EngineDatabaseException( "Can't execute database upgrade script", exc );
                }
            }
        }

        public static Object ExecuteScalar( SQLiteConnection dbConnection, string scriptText )
        {
            lock( _syncRoot )
            {
                try
                {
                    using( var command = new SQLiteCommand() )
                    {
                        command.Connection = dbConnection;
                        command.CommandText = scriptText;

                        // Returns the first column of the first row, or null if the query returns
                        // no rows.
                        return command.ExecuteScalar();
                    }
                }
                catch( SQLiteException exc )
                {
                    Logger.HandleException( exc );

                    throw new Team2EngineDatabaseException( "Can't execute scalar script", exc );
                }
            }
        }
    }
}
