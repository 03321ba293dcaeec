using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Diagnostics;

using Renridor.CardioGX.Settings;

namespace Renridor.CardioGX.Utilities
{
    /// <summary>
    /// This class checks up to date application is installed 
    /// </summary>
    public class UpdaterHelper
    {
        /// <summary>
        /// Updater command line argument
        /// </summary>
        /// <param name="silentUpdate"></param>
        /// <returns></returns>
        private static string GetUpdaterArguments(bool silentUpdate)
        {
            // Ends with a separator so file names can be appended directly.
            string startupPath = Application.StartupPath + Path.DirectorySeparatorChar;
            string appLocation = string.Format("{0}{1}", startupPath, Path.GetFileName(Application.ExecutablePath));

            string updateXMLFile = string.Empty;

            // Picks the update manifest by installation type. Any other value leaves the file name
            // empty, so the URL ends at the path root.
            CardioGXSettings.Installations layout = (CardioGXSettings.Installations)CardioGXSettingsService.Settings.Install;

            switch (layout)
            {
                case CardioGXSettings.Installations.NotTraining:  updateXMLFile = "galaxy-2.0.xml"; break;
                case CardioGXSettings.Installations.RealTime:  updateXMLFile = "galaxy-2.0_RT.xml"; break;
                case CardioGXSettings.Installations.SportTester:  updateXMLFile = "galaxy-2.0_ST.xml"; break;
            }

            // Define application root dir, application command and version
            string args = string.Format("-settingsfile \"{9}\" -approot \"{0}\" -applocation \"{1}\" -appname \"{2}\" -appversion \"{3}\" -updatefile \"{4}\" -timeout {5} -httpusername \"{6}\" -httppassword \"{7}\" -mode {8}", 
                                        startupPath, 
                                        appLocation, 
                                        "Contoso Cardio GX",
                                        Assembly.GetExecutingAssembly().GetName().Version.ToString(4),
                                        string.Format("http://update.example/{0}",updateXMLFile),
                                        5000,
                                        "update",
                                        "PASSWORD_PLACEHOLDER",
                                        (silentUpdate) ? "silent" : "full",
                                        startupPath + "updater.ini");
                                                                    
            // The timeout is 5000, and the mode is "silent" or "full" depending on the flag.
            return args;
        }

        /// <summary>
        /// This method starts new process of updater and as process
        /// is started and already updated correctly will be shown notification 
        /// in the taskbar about new version of CardioGX application update
        /// is available for download or can return error explanation of the 
        /// failed update operation
        /// </summary>
        /// <param name="silentUpdate"></param>
        public static void CheckForUpdates(bool silentUpdate)
        {
            // The updater is expected next to the application executable, and it also runs in that
            // folder.
            string startupPath = Application.StartupPath + Path.DirectorySeparatorChar;

            ProcessStartInfo startinfo = new ProcessStartInfo();
            startinfo.WorkingDirectory = startupPath;
            startinfo.FileName = startupPath + "updater.exe";
            startinfo.Arguments = GetUpdaterArguments(silentUpdate);
            startinfo.UseShellExecute = true;

            Process p = new Process();
            p.StartInfo = startinfo;
            // Start returns false when no new process was started. That case is reported as an
            // already running updater.
            bool status = p.Start();

            if (status == false)
            {
                throw(new ApplicationException("Cannot start update. Updater already started"));
            }
        }
    }
}
