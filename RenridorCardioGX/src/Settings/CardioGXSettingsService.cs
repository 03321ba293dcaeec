/*
 * Loads, caches and saves the single shared CardioGXSettings object as XML in a fixed file under
 * the common application data folder. Settings loads lazily on first access. Loading makes the
 * home folder if needed, builds defaults and replaces them with the file contents. An unreadable
 * file is deleted and rewritten with defaults, and a missing file is written out. Both load and
 * save run FixateDataDirectory first and update the static cache, so later reads return the last
 * object loaded or saved. Helpers add full-control access rules for built-in groups to new folders
 * and files.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Security.AccessControl;
using SS = System.Security.Principal;
using System.Text;
using System.Runtime.InteropServices;

namespace Renridor.CardioGX.Settings
{
    public class CardioGXSettingsService
    {
        /// <summary>
        /// Computed once when the type is first used, as an absolute path to cardiogx.conf in the
        /// home folder.
        /// </summary>
        static string SETTINGS_FILE_NAME = System.IO.Path.GetFullPath(System.IO.Path.Combine(
            AppHomeDirectory, "cardiogx.conf"));

        /// <summary>
        /// Native shell call that writes a folder path into the supplied StringBuilder buffer.
        /// </summary>
        [DllImport("shfolder.dll", CharSet = CharSet.Auto)]
        internal static extern Int32 SHGetFolderPath(IntPtr hwndOwner, Int32 nFolder, IntPtr hToken, Int32 dwFlags, StringBuilder lpszPath);

        #region Properties

        public static string CommonUserDocumentsPath
        {
            get
            {
                StringBuilder path = new StringBuilder(260);
                SHGetFolderPath(IntPtr.Zero, (int)0x002e, IntPtr.Zero, 0, path);
                return path.ToString();
            }
        }

        /// <summary>
        /// Recomputed on every read. It uses Path.DirectorySeparatorChar, so the result ends with a
        /// separator on every platform. CreateHomeDirectory depends on that trailing separator.
        /// </summary>
        public static string AppHomeDirectory
        {
            get
            {
                string _homeDirectory = System.IO.Path.GetFullPath(System.IO.Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), string.Format("Renridor{0}CardioGX2.0{0}", Path.DirectorySeparatorChar)));
                
                return _homeDirectory;
            }
        }

        /// <summary>
        /// Cache filled by LoadGalaxySettings and replaced by each successful SaveGalaxySettings.
        /// </summary>
        static CardioGXSettings _settings;
        public static CardioGXSettings Settings
        {
            get
            {
                if (_settings == null)
                    _settings = LoadGalaxySettings();

                return _settings;
            }
        }
        #endregion

        #region Save-Load Service

        /// <summary>
        /// Deserializes galaxy settings from file.
        /// </summary>
        public static CardioGXSettings LoadGalaxySettings()
        {
            if (!Directory.Exists(AppHomeDirectory))
            {
                CreateHomeDirectory(AppHomeDirectory);
            }

            // Built only after the folder check, because the constructor throws when the home
            // folder is missing. It stays as the result if the file is missing or fails to parse.
            CardioGXSettings nextSettings = new CardioGXSettings(AppHomeDirectory);

            if (File.Exists(SETTINGS_FILE_NAME))
            {
                bool needFix = false;

                using (FileStream fs = new FileStream(
                    SETTINGS_FILE_NAME,
                    FileMode.Open, FileAccess.Read))
                {
                    XmlSerializer xmlSerial = new XmlSerializer(typeof(CardioGXSettings));
                    try
                    {
                        // With DTDs prohibited and no resolver, the reader does not process
                        // document type definitions or fetch external resources.
                        nextSettings = (CardioGXSettings)xmlSerial.Deserialize(XmlReader.Create(fs,
                            new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }));
                    }
                    catch (Exception e)
                    {
                        string message = "CardioGXSettingsService: Failed to load settings from file. Reason: " + e.ToString();
                        Console.WriteLine(message);
                        Engine.Diagnostics.SettingsLogWriter.AddMessage(message);

                        // delete old settings and create new ones
                        needFix = true;
                    }
                }

                // The delete and rewrite come after the using block, so the read stream is already
                // closed when the file is removed.
                if (needFix)
                {
                    File.Delete(SETTINGS_FILE_NAME);
                    SaveGalaxySettings(nextSettings);
                }
            }
            else
            {
                Engine.Diagnostics.SettingsLogWriter.AddMessage("CardioGXSettingsService: File not exists, create default: " + SETTINGS_FILE_NAME);
                SaveGalaxySettings(nextSettings);
            }

            // Saves again only if placeholders were found. SaveGalaxySettings runs the same fix
            // before writing.
            if (nextSettings.FixateDataDirectory(AppHomeDirectory))
            {
                Engine.Diagnostics.SettingsLogWriter.AddMessage("CardioGXSettingsService: Fix data directory: " + AppHomeDirectory);
                SaveGalaxySettings(nextSettings);
            }

            _settings = nextSettings;
            
            return nextSettings;
        }

        /// <summary>
        /// Serializes galaxy settings to file.
        /// </summary>
        public static void SaveGalaxySettings(CardioGXSettings galaxySettings)
        {
            if (!Directory.Exists(AppHomeDirectory))
            {
                CreateHomeDirectory(AppHomeDirectory);
            }

            // FileMode.Create truncates an existing file, so the XML fully replaces the old
            // contents.
            using (FileStream stream = new FileStream(SETTINGS_FILE_NAME, FileMode.Create, FileAccess.Write))
            {
                XmlSerializer xmlSerial = new XmlSerializer(typeof(CardioGXSettings));
                try
                {
                    // Runs before Serialize so mask tokens are not written to the file.
                    galaxySettings.FixateDataDirectory(AppHomeDirectory);
                    xmlSerial.Serialize(stream, galaxySettings);
                    _settings = galaxySettings;
                }
                catch (System.Runtime.Serialization.SerializationException e)
                {
                    string message = "CardioGXSettingsService: failed to save settings to file. Reason: " + e.ToString();
                    Console.WriteLine(message);
                    Engine.Diagnostics.SettingsLogWriter.AddMessage(message);
                    throw;
                }
            }
        }

        /// <summary>
        /// Directory.Delete without recursion removes only an empty folder. Because the home path
        /// ends with a separator, GetDirectoryName returns the home folder itself, so that is the
        /// folder created and given access rules.
        /// </summary>
        private static void CreateHomeDirectory(string appHomeDirectory)
        {
            if (Directory.Exists(appHomeDirectory))
            {
                Directory.Delete(appHomeDirectory);
            }

            string root = Path.GetDirectoryName(appHomeDirectory);
            if (!Directory.Exists(root))
            {
                Directory.CreateDirectory(root);
                SetDefaultDataDirectorySecurity(root);
            }
        }

        /// <summary>
        /// Adds three allow rules granting full control to Users, Administrators and Network
        /// Service.
        /// </summary>
        private static void SetDefaultDataDirectorySecurity(string path)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix) return; // no Windows ACLs under Mono
            AddDirectorySecurity(path, new SS.SecurityIdentifier(SS.WellKnownSidType.BuiltinUsersSid, null), System.Security.AccessControl.FileSystemRights.FullControl, AccessControlType.Allow);
            AddDirectorySecurity(path, new SS.SecurityIdentifier(SS.WellKnownSidType.BuiltinAdministratorsSid, null), System.Security.AccessControl.FileSystemRights.FullControl, AccessControlType.Allow);
            AddDirectorySecurity(path, new SS.SecurityIdentifier(SS.WellKnownSidType.NetworkServiceSid, null), System.Security.AccessControl.FileSystemRights.FullControl, AccessControlType.Allow);
        }

        /// <summary>
        /// File counterpart of the folder rules, exposed internally so other code can apply them to
        /// data files it creates.
        /// </summary>
        internal static void SetDefaultDataFileSecurity(string path)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix) return; // no Windows ACLs under Mono
            AddFileSecurity(path, new SS.SecurityIdentifier(SS.WellKnownSidType.BuiltinUsersSid, null), System.Security.AccessControl.FileSystemRights.FullControl, AccessControlType.Allow);
            AddFileSecurity(path, new SS.SecurityIdentifier(SS.WellKnownSidType.BuiltinAdministratorsSid, null), System.Security.AccessControl.FileSystemRights.FullControl, AccessControlType.Allow);
            AddFileSecurity(path, new SS.SecurityIdentifier(SS.WellKnownSidType.NetworkServiceSid, null), System.Security.AccessControl.FileSystemRights.FullControl, AccessControlType.Allow);
        }

        /// <summary>
        /// Reads the current access list, adds one rule to it and writes the whole list back.
        /// </summary>
        private static void AddDirectorySecurity(string fileName, SS.IdentityReference account, FileSystemRights Rights, AccessControlType ControlType)
        {
            DirectoryInfo dInfo = new DirectoryInfo(fileName);
            DirectorySecurity dSecurity = dInfo.GetAccessControl();
            dSecurity.AddAccessRule(new FileSystemAccessRule(account, Rights, ControlType));
            dInfo.SetAccessControl(dSecurity);
        }

        private static void AddFileSecurity(string fileName, SS.IdentityReference account, FileSystemRights Rights, AccessControlType ControlType)
        {
            FileInfo dInfo = new FileInfo(fileName);
            FileSecurity dSecurity = dInfo.GetAccessControl();
            dSecurity.AddAccessRule(new FileSystemAccessRule(account, Rights, ControlType));
            dInfo.SetAccessControl(dSecurity);
        }


        #endregion
    }

    public static class CustomerSettings
    {
        public const string Name = "";
    }

    /// <summary>
    /// Fixed SMTP values kept apart from the per-installation SMTP properties in CardioGXSettings,
    /// whose defaults differ from these.
    /// </summary>
    public static class SmtpSettings
    {
        public const string Host = "smtp.sendgrid.net";
        public const int Port = 587;
        public const string UserName = "<SMTP_USERNAME>";
        public const string Password = "<SMTP_PASSWORD>";
        public const string SenderAddress = "cardiogx@mailer.example";
    }
}
