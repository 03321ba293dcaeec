using System;
using System.Globalization;
using System.Threading;
using System.Security.Principal;
using Renridor.CardioGX.Engine.Diagnostics;
using Renridor.CardioGX.Settings;

namespace Renridor.CardioGX.Utilities
{
    /// <summary>
    /// This class is used to perform different kind of util operations that 
    /// should be performed before application actually starts start to work with data
    /// </summary>
    public class ApplicationInitializationHelper
    {
        /// <summary>
        /// Check if user that started the application is Guest, in case
        /// if user doesn't have write permissions like guest, 
        /// application will exit in the main method
        /// </summary>
        public static bool CheckIfUserIsGuest()
        {
            // Counts as guest either by the identity flag or by membership in the built-in Guests
            // role.
            WindowsIdentity currentUser = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(currentUser);
            if (currentUser.IsGuest || principal.IsInRole(WindowsBuiltInRole.Guest))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Set localization
        /// </summary>
        public static void SetApplicationLocale()
        {
            string cultureId = CardioGXSettingsService.Settings.CurrentCulture;

            if (string.IsNullOrEmpty(cultureId))
            {
                // Falls back to English when no culture is stored.
                cultureId = "en";
            }
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(cultureId);
        }
        /// <summary>
        /// If update period day count reaches value, application should check if updates are available
        /// </summary>
        public static void CheckForUpdate()
        {
            CardioGXSettings settings = CardioGXSettingsService.Settings;
            // Compares whole dates only, so the time of day never delays a check. A never-set date
            // of MinValue always passes.
            if ((DateTime.Now.Date - settings.AppLastUpdateDate.Date).TotalDays >= settings.AppUpdatePeriod)
            {
                try
                {
                    // The first application run is only necessary to save last update date
                    if (settings.AppLastUpdateDate != DateTime.MinValue)
                    {
                        // Silent mode, because this runs automatically during startup.
                        UpdaterHelper.CheckForUpdates(true);
                    }
                }
                catch(Exception ex)
                {
                    // Update failures are logged but never block startup; the date is still saved
                    // below, so a failed check waits a full period.
                    Logger.HandleException(ex);
                }
                settings.AppLastUpdateDate = DateTime.Now.Date;
                CardioGXSettingsService.SaveGalaxySettings(settings);
            }
        }
    }
}
