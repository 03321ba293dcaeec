using System;
using System.IO;
using System.Reflection;
using System.Collections;
using Renridor.CardioGX.Engine.DAL;
using Renridor.CardioGX.Engine.Database;
using Renridor.CardioGX.Engine.Diagnostics;
using System.Resources;
using System.Data.SQLite;
using System.Globalization;
using Renridor.CardioGX.Engine.Properties;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Renridor.CardioGX.Engine.Installer
{
    /// <summary>
    /// Database installer. If database file doesn't exist it will create database file.
    /// If it exist, check database version and if it smaller than version of DAL assembly run upgrade script
    /// File with upgrade scripts should be added as resources with name DatabaseUpgradeScript_{DatabaseVersionNumber} where version are in format "0_0_0_0"
    /// </summary>
    static class DatabaseInstaller
    {
        public static void InstallDatabase(SQLiteConnection dbConnection, string databaseName, bool createDbInMemory, bool mainDB)
        {
            //create version to compare, database may not exist, so version = 0.0.0.0
            Version dbVersion = new Version(0, 0, 0, 0);
            Version dalVersion = GetDALAssemblyVersion();

            //get version info from database
            if (!createDbInMemory)
            {
                try
                {
                        if (File.Exists(databaseName))
                        {
                            dbVersion = GetDatabaseVersion(dbConnection, databaseName);
                        }                    
                }
                catch (Exception ex)
                {
                    Logger.HandleException(ex);
                    //an empty database file has no version yet, otherwise stop here
                    if (new FileInfo(databaseName).Length > 0)
                    {
                        throw new Team2EngineDatabaseInstallationException("Can't read database version", ex);
                    }
                }
            }
            //upgrade database
            UpgradeDatabase(dbConnection, databaseName, dbVersion, dalVersion, mainDB);
        }


        private static Version GetDatabaseVersion(SQLiteConnection dbConnection, string databaseName)
        {
            string value = (string)SQLiteManager.ExecuteScalar(dbConnection, "SELECT Value FROM [AppInfo] WHERE Property = 'Version'");
            return new Version(value);
        }

        public static void CreateDatabaseDirectories(string databaseName)
        {
            //first delete database catalog
            if (Directory.Exists(databaseName))
            {
                Directory.Delete(databaseName);
            }
            //now create parent directory for database file
            string directoryName = Path.GetDirectoryName(databaseName);
            if (!Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
                // add security to path like in the event log service!!
                SetDefaultDataDirectorySecurity(directoryName);
            }
        }
        private static void SetDefaultDataDirectorySecurity(string path)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix) return; // no Windows ACLs under Mono
            AddDirectorySecurity(path, new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
                FileSystemRights.FullControl, AccessControlType.Allow);
            AddDirectorySecurity(path, new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null),
                FileSystemRights.FullControl, AccessControlType.Allow);
            AddDirectorySecurity(path, new SecurityIdentifier(WellKnownSidType.NetworkServiceSid, null),
                FileSystemRights.FullControl, AccessControlType.Allow);
        }

        /// <summary>
        /// This added to the SQLite folder for the problem of access control.
        /// </summary>
        /// <param name="path"></param>
        internal static void SetDefaultDataFileSecurity(string path)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix) return; // no Windows ACLs under Mono
            AddFileSecurity(path, new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
                FileSystemRights.FullControl, AccessControlType.Allow);
            AddFileSecurity(path, new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null),
                FileSystemRights.FullControl, AccessControlType.Allow);
            AddFileSecurity(path, new SecurityIdentifier(WellKnownSidType.NetworkServiceSid, null),
                FileSystemRights.FullControl, AccessControlType.Allow);
        }

        private static void AddDirectorySecurity(string fileName, IdentityReference account, FileSystemRights Rights,
                                                 AccessControlType ControlType)
        {

            DirectoryInfo dInfo = new DirectoryInfo(fileName);
            DirectorySecurity dSecurity = dInfo.GetAccessControl();
            dSecurity.AddAccessRule(new FileSystemAccessRule(account, Rights, ControlType));


            dInfo.SetAccessControl(dSecurity);

        }

        private static void AddFileSecurity(string fileName, IdentityReference account, FileSystemRights Rights,
                                                 AccessControlType ControlType)
        {

            FileInfo fInfo = new FileInfo(fileName);
            FileSecurity fSecurity = fInfo.GetAccessControl();
            fSecurity.AddAccessRule(new FileSystemAccessRule(account, Rights, ControlType));

            fInfo.SetAccessControl(fSecurity);

        }

        /// <summary>
        /// Get current assembly version
        /// </summary>
        /// <returns></returns>
        private static Version GetDALAssemblyVersion()
        {
            Assembly assembly = Assembly.GetAssembly(typeof(StoredEntity));
            if (assembly == null)
            {
                throw new Team2EngineDatabaseInstallationException(string.Format(CultureInfo.CurrentCulture, "Can't get assembly which contains DAL.StoredEntity type", new object[0]));
            }
            return assembly.GetName().Version;
        }

        /// <summary>
        /// Create database with upgrading history
        /// </summary>
        /// <param name="databaseName"></param>

        private static void UpgradeDatabase(SQLiteConnection dbConnection, string databaseName, Version fromVersion, Version toVersion, bool isMainDB)
        {
            if (fromVersion == toVersion)
            {
                //no need to upgrade
                return;
            }
            //database shouldn't have version greater then dll assembly version. If it is,
            if (fromVersion > toVersion)
            {
                throw new Team2EngineDatabaseInstallationException("Database has newer version then application");
            }
            try
            {
                Logger.TraceInformation(string.Format("Database upgrading from version {0} to version {1} has started", fromVersion, toVersion));

                Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Renridor.CardioGX.Engine.Properties.Resources.resources");
                ResourceReader reader = new ResourceReader(stream);
                ArrayList versions = new ArrayList();
                string dbUpgradeScriptName = isMainDB ? "DatabaseUpgradeScript_" : "HWDatabaseUpgradeScript_";

                foreach (DictionaryEntry entry in reader)
                {
                    string name = entry.Key.ToString();
                    if (name.StartsWith(dbUpgradeScriptName))
                    {
                        versions.Add(new Version(name.Substring(dbUpgradeScriptName.Length).Replace('_', '.')));
                    }
                }

                versions.Sort();
                foreach (Version version in versions)
                {
                    //upgrade if
                    if (version > fromVersion && version <= toVersion)
                    {
                        string currentScriptName = dbUpgradeScriptName + version.ToString().Replace('.', '_');
                        Logger.TraceInformation(string.Format("Prepare upgrade script to version {0}", version));
                        string upgradeScript = string.Format(CultureInfo.InvariantCulture, Resources.ResourceManager.GetString(currentScriptName), databaseName);
                        Logger.TraceInformation(string.Format("Run upgrade script to version {0}", version));
                        SQLiteManager.ExecuteUpgradeScript(dbConnection, databaseName, upgradeScript);
                    }
                }
                //if upgraded successfully

                Logger.TraceInformation(string.Format("Database upgrading from version {0} to version {1} has successfully completed",
                    fromVersion, toVersion));
            }
            catch (UnauthorizedAccessException accessEx)
            {
                Logger.TraceInformation("Database upgrading has aborted. UnauthorizedAccessException.");
                Logger.HandleException(accessEx);
                throw accessEx;
            }
            catch (Exception ex)
            {
                Logger.TraceInformation("Database upgrading has aborted");
                //catch all exceptions. May not be proper version format of upgrade scripts,
                //upgrade script may not exist etc.
                Team2EngineDatabaseInstallationException exception =
                    new Team2EngineDatabaseInstallationException("Database upgrading has aborted", ex);
                Logger.HandleException(exception);
                throw exception;
            }
        }

    }
}
