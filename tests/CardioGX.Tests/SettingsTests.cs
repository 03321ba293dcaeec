/*
 * Round-trips the settings service through its conf file in the app home directory. It also checks
 * that loading replaces a file that does not parse with defaults and rewrites it. Both tests write
 * the real file.
 */
using System.IO;
using Renridor.CardioGX.Settings;
using Xunit;

namespace CardioGX.Tests
{
    public class SettingsTests
    {
        static readonly string ConfFile = Path.Combine(CardioGXSettingsService.AppHomeDirectory, "cardiogx.conf");

        [Fact]
        public void SavedSettingsLoadBackFromTheConfFile()
        {
            CardioGXSettings settings = CardioGXSettingsService.LoadGalaxySettings();
            settings.FtpHost = "ftp.club.test";
            CardioGXSettingsService.SaveGalaxySettings(settings);

            Assert.Contains("ftp.club.test", File.ReadAllText(ConfFile));
            Assert.Equal("ftp.club.test", CardioGXSettingsService.LoadGalaxySettings().FtpHost);
        }

        [Fact]
        public void ConfFileThatDoesNotParseIsReplacedByDefaults()
        {
            CardioGXSettingsService.LoadGalaxySettings();
            File.WriteAllText(ConfFile, "<CardioGXSettings><broken");

            CardioGXSettings settings = CardioGXSettingsService.LoadGalaxySettings();

            // Defaults after the broken file: AppUpdatePeriod 15 and an empty FtpHost, with the
            // file rewritten as a settings document.
            Assert.Equal(15, settings.AppUpdatePeriod);
            Assert.Equal("", settings.FtpHost);
            Assert.Contains("<CardioGXSettings", File.ReadAllText(ConfFile));
        }
    }
}
