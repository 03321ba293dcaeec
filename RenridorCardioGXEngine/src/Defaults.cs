using System;
using System.Collections.Generic;
using System.Linq;

namespace Renridor.CardioGX.Engine
{
    /// <summary>
    /// Default values, such as friendly names, timeouts etc. 
    /// </summary>
    public static class Defaults
    {
        /// <summary>
        /// Standart friendly name threshold between PRO and OH transmitters.
        /// </summary>
        public const int StandardFriendlyNameIndexThreshold = 10;

        /// <summary>
        /// Standart friendly name for unregistered PRO or OH transmitter.
        /// </summary>
        public const int StandardUnregisteredFriendlyName = -1;

        /// <summary>
        /// Standard timeout in milliseconds for transmitters search.
        /// </summary>
        public const int TransmittersSearchTimeoutDelay = 90000;

        /// <summary>
        /// Standard timeout in milliseconds for application of transmitters' TX settings.
        /// </summary>
        public const int TransmittersApplyingTxSettingsTimeoutDelay = 60000;

        /// <summary>
        /// Symbol, using as divider in <see cref="Renridor.CardioGX.Engine.DAL.StoredEntity.LastUsedTeams"/>.
        /// </summary>
        public const char LastUsedTeamsDivider = '|';

        /// <summary>
        /// Count of stored teams at last usage in the database.
        /// </summary>
        public const int LastUsedTeamsCount = 50;

        /// <summary>
        /// Count of visible teams at last usage (<see cref="Renridor.CardioGX.Engine.DAL.StoredEntity.LastUsedTeams"/>).
        /// </summary>
        public const int LastUsedTeamsVisibleCount = 5;

        /// <summary>
        /// Standard name for base station, which will be proposed in forms. The name will be automatically
        /// corrected when saving so that number suffix will be added. 
        /// </summary>
        public const string StandardBaseStationName = "New base station";

        /// <summary>
        /// Standard name for team, which will be proposed in forms. The name will be automatically
        /// corrected when saving so that number suffix will be added. 
        /// </summary>
        public const string TeamName = "My Team";

        /// <summary>
        /// Default timeout in millisecond for triggering task's callback.
        /// </summary>
        internal const int QueueTaskTimeout = 5000;

        /// <summary>
        /// Standart maximum count of transmitters.
        /// The reason of maximum value is 7 slots and 12 transmitters in every slot.
        /// </summary>
        public const int TransmittersMaxCount = 84;

        /// <summary>
        /// Maximum value for column width, which allowed to be in system
        /// </summary>
        public const int MaxColumnWidth = 500;

        /// <summary>
        /// Minimum value for column width, which allowed to be in system
        /// </summary>
        public const int MinColumnWidth = 20;

        /// <summary>
        /// Length of generated wireless LAN ESS iD
        /// </summary>
        public const int WirelessLANEssIdLength = 14;

        /// <summary>
        /// Maximum length of ESS iD wireless LAN paramater, accepted by API
        /// </summary>
        public const int MaxEssIdLength = 30;

        /// <summary>
        /// Wired Equivalent Privacy type of key for connection
        /// </summary>
        public enum WiredEquivalentPrivacyKey
        {
            /// <summary>
            /// The values are key lengths in characters, 5 and 13, matching the check in
            /// IsCorrectWEPKey.
            /// </summary>
            WEP40bit = 5,
            WEP104bit = 13
        };

        /// <summary>
        /// WEP password will be generated from PW by adding '-' in the end of legacy string
        /// </summary>
        public const char WirelessLANWEPPasswordAddition = '-';

        /// <summary>
        /// Template of WLAN ESS iD, which should contain serial number 
        /// </summary>
        public const string WirelessLANEssIdTemplate = "Team2_%SerialNumber%";

        /// <summary>
        /// Serial number key for WLAN ESS iD generation
        /// </summary>
        public const string WirelessLANEssIdSerialNumberKey = "%SerialNumber%";

        /// <summary>
        /// Threshold of online autoscroll behavior. When vertical scroll reaches this ratio, autoscrolling will be activated.
        /// </summary>
        public const double OnlineAutoScrollThreshold = 0.75;


        /// <summary>
        /// Hardware requesting intervals, in milliseconds
        /// </summary>
        public const int HardwareBackgroundRequestingIntervalNone = 30 * 1000;
        public const int HardwareBackgroundRequestingIntervalSearching = 30 * 1000;
        public const int HardwareBackgroundRequestingIntervalDownloading = 30 * 1000;

        /// <summary>
        /// Hardware general request timeout
        /// </summary>
        public const int HardwareGeneralRequestTimeout = 30 * 1000;

        /// <summary>
        /// Maximum length of station playe name
        /// </summary>
        public const int PlayerNameMaxLength = 12;

        /// <summary>
        /// Generates ESS ID base on serial number
        /// </summary>
        /// <param name="serial">Serial number</param>
        /// <returns>Generated ESS ID</returns>
        public static string GenerateEssId(string serial)
        {
            // The length of the template without its placeholder ("Team2_" gives 6), leaving 14 -
            // 6 = 8 characters for the serial.
            int plainEssLen = WirelessLANEssIdTemplate.Replace(WirelessLANEssIdSerialNumberKey, "").Length;
            // Keeps the last 8 characters of the serial; e.g. "ABC123456789" becomes
            // "Team2_23456789". Shorter serials are used whole, and a null serial throws.
            return WirelessLANEssIdTemplate.Replace(WirelessLANEssIdSerialNumberKey, serial.Remove(0, Math.Max(0, serial.Length - (WirelessLANEssIdLength - plainEssLen))));
        }

        /// <summary>
        /// Checks WEP security key
        /// </summary>
        /// <param name="key">WEP security key</param>
        /// <returns>Truth if correct or false otherwise</returns>
        public static bool IsCorrectWEPKey(string key)
        {
            // The key must not be null.
            return key.Length == 5 || key.Length == 13;
        }

        /// <summary>
        /// Checks WPA security key
        /// </summary>
        /// <param name="key">WPA security key</param>
        /// <returns>Truth if correct or false otherwise</returns>
        public static bool IsCorrectWPAKey(string key)
        {
            // The key must not be null. Lengths 8..63 are accepted.
            return key.Length >= 8 && key.Length <= 63;
        }
    }
}
