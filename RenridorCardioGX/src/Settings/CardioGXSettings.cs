/*
 * Holds the program's saved configuration as an XML-serializable object: directory paths, the
 * database connection string, culture, update and email check dates, an FTP target, an export
 * folder and SMTP options. The constructor derives the data and logs folders and the connection
 * string from a home folder that must already exist. On the first construction in the process, it
 * also starts the settings log. XmlIgnore properties are never written, so each new instance
 * recomputes them. The ShouldSerialize methods let XmlSerializer leave out empty values, and
 * FixateDataDirectory clears leftover mask placeholders before the service saves.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Renridor.CardioGX.Settings
{
    [Serializable]
    public class CardioGXSettings
    {
        #region Constants

        /// <summary>
        /// Only three distinct underlying values exist: NotTraining, RealTime and SportTester are
        /// aliases equal to Full (0), RT (1) and ST (2). The Install property stores a plain int
        /// rather than this enum.
        /// </summary>
        public enum Installations
        {
            Full,
            RT,
            ST,
            NotTraining = Full,
            RealTime = RT,
            SportTester = ST,
        }

        /// <summary>
        /// Placeholder tokens that may appear inside stored values. FixateDataDirectory looks for
        /// the culture and hardware-region tokens and replaces them.
        /// </summary>
        public static string AppHomeDirectoryMask = "|AppHomeDirectory|";
        public static string AppDataDirectoryMask = "|AppDataDirectory|";
        public static string AppCurrentCultureMask = "|AppCurrentCulture|";
        public static string AppHardwareRegionMask = "|AppHardwareRegion|";

        #endregion

        #region Static Fields

        /// <summary>
        /// Shared by all instances, so the settings log is initialized and the environment line is
        /// written once per process rather than once per construction.
        /// </summary>
        static bool _initialized = false;

        #endregion

        #region Fields

        string _currentCulture;
        string _previousCulture;

        string _homeDirectory;
        string _dataDirectory;
        string _logsDirectory;

        string _connectionString;

        int[] _customColors;

        DateTime _lastUpdateDate;
        int _updatePeriod;

        DateTime _emailLastCheckDate;

        /// <summary>
        /// Kept as a string so that text read from the file, including a mask token, can be held as
        /// is. The HardwareRegion property parses it on read.
        /// </summary>
        string _hardwareRegion;

        private int _install;

        string _emailServiceAddress;

        string _exportReportsToFolder;

        string _ftpHost;
        string _ftpLogin;
        string _ftpPassword;
        bool _ftpIsSecured;
        string _ftpDestinationPath;

        /// <summary>
        /// These initializers run before the constructor body, so every instance starts with these
        /// SMTP defaults, whichever constructor is used.
        /// </summary>
        string _SMTPhost = "localhost";
        int _SMTPport = 25;
        string _SMTPsenderAddress = string.Empty;
        string _SMTPemailSubject = string.Empty;
        bool _useDefaultSMTPEmailSubject = true; // default is true.
        string _SMTPemailText = string.Empty;
        bool _useDefaultSMTPEmailText = true; // default is true.
        string _SMTPlogin = string.Empty;
        string _SMTPpassword = string.Empty;
        bool _SMTPneedAuth = false;
        bool _SMTPenableSSL = false;
        #endregion

        /// <summary>
        /// XmlSerializer calls this parameterless constructor when loading. Every deserialized
        /// instance therefore gets the computed paths and defaults first, and file values then
        /// overwrite the serialized properties.
        /// </summary>
        CardioGXSettings()
          : this(CardioGXSettingsService.AppHomeDirectory)
        {
        }

        /// <summary>
        /// Requires an existing settings folder.
        /// </summary>
        internal CardioGXSettings(string appHomeDirectory)
        {
			// Throws for null, empty or missing folders before any field is set, so callers must
			// create the home folder first.
			if (string.IsNullOrEmpty(appHomeDirectory) || !Directory.Exists(appHomeDirectory))
				throw new ArgumentException("appHomeDirectory");

            _currentCulture = string.Empty;
            _previousCulture = string.Empty;

            _homeDirectory = appHomeDirectory;
            // The trailing backslash is kept, so a home of C:\X\ gives C:\X\data\ and C:\X\logs\.
            _dataDirectory = Path.Combine(_homeDirectory, "data\\");
            _logsDirectory = Path.Combine(_homeDirectory, "logs\\");

            // Places the database file in the data folder, e.g. Data Source=C:\X\data\cardiogx.db
            // followed by the fixed options.
            _connectionString = string.Format("Data Source={0};New=True;UTF8Encoding=True;Version=3",
                Path.Combine(_dataDirectory, "cardiogx.db"));

            // Stored as text; "0" matches the value the HardwareRegion getter falls back to when
            // parsing fails.
            _hardwareRegion = "0";

            _lastUpdateDate = DateTime.MinValue;
            _updatePeriod = 15;
            _emailLastCheckDate = DateTime.Parse("2010-01-01");

            _emailServiceAddress = "";

            _exportReportsToFolder = "";

            _ftpHost = "";
            _ftpLogin = "";
            _ftpPassword = "";
            _ftpIsSecured = false;
            _ftpDestinationPath = "";

            // The log folder is made absolute with GetFullPath before the log writer receives it.
            if (!_initialized)
            {
                Engine.Diagnostics.SettingsLogWriter.Initialize("settings.log", Path.GetFullPath(_logsDirectory));
                Engine.Diagnostics.SettingsLogWriter.AddMessage("Os version: " + Environment.OSVersion.Version.ToString() +

                    "; App version: " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version +

                    "; Utc=" + DateTime.UtcNow +

                    "; Local=" + DateTimeOffset.Now +

                    "; IsDaylightSavingTime=" + DateTime.Now.IsDaylightSavingTime() + " ");

                _initialized = true;
            }
        }

        /// <summary>
        /// The argument is only validated, not stored. Returns true when anything was changed so
        /// the caller knows to save. For example, a culture of |AppCurrentCulture| becomes empty,
        /// and a region of 1|AppHardwareRegion| becomes "10", because only the token itself is
        /// replaced.
        /// </summary>
        internal bool FixateDataDirectory(string appHomeDirectory)
        {
            if (string.IsNullOrEmpty(appHomeDirectory) || !Directory.Exists(appHomeDirectory))
                throw new ArgumentException("appHomeDirectory");

            bool result = false;

            if (_currentCulture.Contains(AppCurrentCultureMask))
            {
                _currentCulture = string.Empty;
                result = true;
            }

            if (_hardwareRegion.Contains(AppHardwareRegionMask))
            {
                _hardwareRegion = _hardwareRegion.Replace(AppHardwareRegionMask, "0");
                result = true;
            }

            return result;
        }

        #region Properties

        /// <summary>
        /// Defaults to empty. FixateDataDirectory empties it whenever it contains the culture mask
        /// token.
        /// </summary>
        public string CurrentCulture
        {
            get { return _currentCulture; }
            set { _currentCulture = value; }
        }

        public string PreviousCulture
        {
            get { return _previousCulture; }
            set { _previousCulture = value; }
        }

        /// <summary>
        /// Not set by the constructor, so it stays null until it is assigned or loaded from the
        /// file.
        /// </summary>
        public int[] CustomColors
        {
            get { return _customColors; }
            set { _customColors = value; }
        }

        public string SMTPHost
        {
            get { return _SMTPhost; }
            set { _SMTPhost = value; }
        }

        public int SMTPPort
        {
            get { return _SMTPport; }
            set { _SMTPport = value; }
        }

        public string SMTPSenderAddress
        {
            get { return _SMTPsenderAddress; }
            set { _SMTPsenderAddress = value; }
        }

        public string SMTPEmailSubject
        {
            get { return _SMTPemailSubject; }
            set { _SMTPemailSubject = value; }
        }

        public bool UseDefaultSMTPEmailSubject
        {
            get { return _useDefaultSMTPEmailSubject; }
            set { _useDefaultSMTPEmailSubject = value; }
        }

        public string SMTPEmailText
        {
            get { return _SMTPemailText; }
            set { _SMTPemailText = value; }
        }

        public bool UseDefaultSMTPEmailText
        {
            get { return _useDefaultSMTPEmailText; }
            set { _useDefaultSMTPEmailText = value; }
        }

        public string SMTPLogin
        {
            get { return _SMTPlogin; }
            set { _SMTPlogin = value; }
        }

        public string SMTPPassword
        {
            get { return _SMTPpassword; }
            set { _SMTPpassword = value; }
        }

        public bool SMTPNeedAuth
        {
            get { return _SMTPneedAuth; }
            set { _SMTPneedAuth = value; }
        }

        public bool SMTPEnableSSL
        {
            get { return _SMTPenableSSL; }
            set { _SMTPenableSSL = value; }
        }
        #endregion

        #region XmlIgnore Properties

        /// <summary>
        /// The XmlIgnore paths are never saved; assigning them changes only this in-memory
        /// instance, and the next load takes them from the constructor again.
        /// </summary>
        [XmlIgnore]
        public string AppHomeDirectory
        {
            get { return _homeDirectory; }
            set { _homeDirectory = value; }
        }

        [XmlIgnore]
        public string AppDataDirectory
        {
            get { return _dataDirectory; }
            set { _dataDirectory = value; }
        }

        [XmlIgnore]
        public string ConnectionString
        {
            get { return _connectionString; }
            set { _connectionString = value; }
        }

        public int AppUpdatePeriod
        {
            get { return _updatePeriod; }
            set { _updatePeriod = value; }
        }

        public int Install
        {
            get { return _install; }
            set
            {
                _install = value;
            }
        }

        public DateTime AppLastUpdateDate
        {
            get { return _lastUpdateDate; }
            set { _lastUpdateDate = value; }
        }

        [XmlIgnore]
        public string AppLogsDirectory
        {
            get { return _logsDirectory; }
            set { _logsDirectory = value; }
        }

        /// <summary>
        /// Serialized as an int through this getter. When the stored text does not parse, TryParse
        /// leaves region at 0, and the field is reset to "0" so later reads and saves use that
        /// default. For example, "abc" or a leftover mask token reads as 0.
        /// </summary>
        public int HardwareRegion
        {
            get
            {
                int region = 0;
                if (!int.TryParse(_hardwareRegion, out region))
                {
                    // failed to parse, set default value
                    _hardwareRegion = region.ToString();
                }

                return region;
            }

            set
            {
                _hardwareRegion = value.ToString();
            }
        }

        public DateTime EmailLastCheckDate
        {
            get { return _emailLastCheckDate; }
            set { _emailLastCheckDate = value; }
        }

        public string EmailServiceAddress
        {
            get { return _emailServiceAddress; }
            set { _emailServiceAddress = value; }
        }

        /// <summary>
        /// XmlSerializer calls ShouldSerialize methods by name and omits the element when they
        /// return false. An empty address is therefore not written, and loading keeps the
        /// constructor's empty default.
        /// </summary>
        public bool ShouldSerializeEmailServiceAddress()
        {
            return (_emailServiceAddress != null && _emailServiceAddress.Length > 0);
        }

        /// <summary>
        /// Accepts only absolute drive-letter paths longer than four characters that exist on disk.
        /// Any other value is ignored silently and the previous folder is kept. For example,
        /// d:/reports/ becomes d:\reports\, passes the :\ check and is stored as d:\reports if
        /// present. C:\ is too short and is ignored.
        /// </summary>
        public string ExportReportsToFolder
        {
            get { return _exportReportsToFolder; }
            set
            {
                if (value.Length > 4)
                {
                    if (value.Contains("/"))
                    {
                        value = value.Replace('/', '\\');
                    }

                    // Characters 1 and 2 must be :\, which rejects relative paths and paths
                    // starting with two backslashes.
                    if (value.Substring(1, 2) != ":\\")
                    {
                        return;
                    }

                    // Only one trailing backslash is removed before the existence check.
                    if (value.Substring(value.Length - 1, 1) == "\\")
                    {
                        value = value.Remove(value.Length - 1, 1);
                    }

                    if (Directory.Exists(value))
                    {
                        _exportReportsToFolder = value;
                    }
                }
            }
        }

        public bool ShouldSerializeExportReportsToFolder()
        {
            return (_exportReportsToFolder != null && _exportReportsToFolder.Length > 0);
        }

        public string FtpHost
        {
            get { return _ftpHost; }
            set 
            {
                if (value.Contains("://"))
                {
                    value = value.Substring(value.IndexOf("://") + 3);
                }

                if (value.Contains("/"))
                {
                    value = value.Remove(value.IndexOf("/"));
                }

                if (value.Contains(@"\"))
                {
                    value = value.Remove(value.IndexOf(@"\"));
                }

                _ftpHost = value; 
            }
        }

        public bool ShouldSerializeFtpHost()
        {
            return (_ftpHost != null && _ftpHost.Length > 0);
        }

        public string FtpLogin
        {
            get { return _ftpLogin; }
            set { _ftpLogin = value; }
        }

        public bool ShouldSerializeFtpLogin()
        {
            return (_ftpLogin != null && _ftpLogin.Length > 0);
        }

        public string FtpPassword
        {
            get { return _ftpPassword; }
            set { _ftpPassword = value; }
        }

        public bool ShouldSerializeFtpPassword()
        {
            return (_ftpPassword != null && _ftpPassword.Length > 0);
        }

        public bool FtpIsSecured
        {
            get { return _ftpIsSecured; }
            set { _ftpIsSecured = value; }
        }

        /// <summary>
        /// False is left out of the file, which matches the constructor default on load.
        /// </summary>
        public bool ShouldSerializeFtpIsSecured()
        {
            return _ftpIsSecured;
        }

        /// <summary>
        /// Normalizes to a relative forward-slash path: backslashes become slashes, and one leading
        /// and one trailing slash are removed. For example, \out\daily\ becomes out/daily. An empty
        /// value is stored unchanged.
        /// </summary>
        public string FtpDestinationPath
        {
            get { return _ftpDestinationPath; }
            set 
            {
                if (value.Length > 0)
                {
                    if (value.Contains(@"\"))
                    {
                        value = value.Replace('\\', '/');
                    }

                    if (value.Substring(0, 1) == "/")
                    {
                        value = value.Remove(0, 1);
                    }

                    // The length check is needed because "/" is empty after its leading slash is
                    // removed.
                    if (value.Length > 0 && value.Substring(value.Length - 1, 1) == "/")
                    {
                        value = value.Remove(value.Length - 1, 1);
                    }
                }

                _ftpDestinationPath = value;    
            }
        }

        public bool ShouldSerializeFtpDestinationPath()
        {
            return (_ftpDestinationPath != null && _ftpDestinationPath.Length > 0);
        }

        #endregion
    }
}
