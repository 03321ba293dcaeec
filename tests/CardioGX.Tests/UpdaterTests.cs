using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Renridor.CardioGX.Utilities;
using Xunit;

namespace CardioGX.Tests
{
    public class UpdaterTests
    {
        /// <summary>
        /// UpdaterHelper starts updater.exe beside the running program, which under the test runner
        /// is the runner's host: the stand-in is put there for the test and removed after it.
        /// </summary>
        [Fact]
        public void CheckForUpdatesStartsTheUpdaterWithTheSilentRequest()
        {
            string updater = Path.Combine(Application.StartupPath, "updater.exe");
            string log = Path.Combine(Application.StartupPath, "updater.log");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "updater.exe"), updater, true);
            try
            {
                File.Delete(log);
                UpdaterHelper.CheckForUpdates(true);
                DateTime end = DateTime.Now.AddSeconds(20);
                while (!File.Exists(log) && DateTime.Now < end)
                    Thread.Sleep(100);

                string request = File.ReadAllText(log);
                Assert.Contains("mode=silent", request);
                Assert.Contains("version=2.0.0.0", request);
                Assert.Contains("updatefile=http://update.example/galaxy-2.0.xml", request);
            }
            finally
            {
                File.Delete(updater);
                File.Delete(log);
            }
        }
    }
}
