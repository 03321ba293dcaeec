using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using System.Threading;
using Renridor.CardioGX.Engine.DAL;
using System.Configuration;
using System.IO;
using Renridor.CardioGX.Engine.Diagnostics;
using Renridor.CardioGX.Settings;

namespace Renridor.CardioGX.Engine
{
    /// <summary>
    /// Common library between SQL and Mock
    /// </summary>
    public static class Common
    {
#region TimeCut
        /// <summary>
        /// Base unit of time for cutting operation
        /// </summary>
        public enum TimeCutThreshold
        {
            Milliseconds,
            Seconds,
            Minutes,
            Hours,
            Days,
            Months,     // Only for datetime
            Years       // Only for datetime
        }
        /// <summary>
        /// Read once when the class is first used, so a culture change made later on this thread is
        /// not reflected.
        /// </summary>
        private static bool currentCultureHave12hFormat = System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortTimePattern.Contains("tt"); 

        public static bool RegionalSettingsHave12hFormat() 
        {
            return currentCultureHave12hFormat;
        }

        /// <summary>
        /// Method is used to cut smaller time units
        /// from timespan by using TimeCutThreshold enum
        /// </summary>
        /// <param name="value">value with all the units</param>
        /// <param name="timeCutThreshold">smalles unit to be included</param>
        /// <returns>new value</returns>
        public static TimeSpan CutTimeSpan(TimeSpan value, TimeCutThreshold timeCutThreshold)
        {
            // Fields at or above the threshold are kept and smaller ones become zero; e.g.
            // 1.02:03:04.500 with Minutes gives 1.02:03:00. Negative spans keep the sign of each
            // component because the parts are taken separately.
            return new TimeSpan(
                ((int)timeCutThreshold) <= ((int)TimeCutThreshold.Days) ? value.Days : 0,
                ((int)timeCutThreshold) <= ((int)TimeCutThreshold.Hours) ? value.Hours : 0,
                ((int)timeCutThreshold) <= ((int)TimeCutThreshold.Minutes) ? value.Minutes : 0,
                ((int)timeCutThreshold) <= ((int)TimeCutThreshold.Seconds) ? value.Seconds : 0,
                ((int)timeCutThreshold) <= ((int)TimeCutThreshold.Milliseconds) ? value.Milliseconds : 0);
        }

        /// <summary>
        /// Method is used to cut smaller time units
        /// from datetime by using TimeCutThreshold enum
        /// </summary>
        /// <param name="value">value with all the units</param>
        /// <param name="timeCutThreshold">smalles unit to be included</param>
        /// <returns>new value</returns>
        public static DateTime CutDateTime(DateTime value, TimeCutThreshold timeCutThreshold)
        {
            // Cutting at Days or above leaves Hour through Millisecond at zero, which is valid.
            // Cutting at Months sets Day to 1 and Years sets Month to 1 too, because DateTime
            // rejects a zero day or month with ArgumentOutOfRangeException.
            return new DateTime(
                ((int)timeCutThreshold) <= ((int)TimeCutThreshold.Years) ? value.Year : 0,
                ((int)timeCutThreshold) <= ((int)TimeCutThreshold.Months) ? value.Month : 1,
                ((int)timeCutThreshold) <= ((int)TimeCutThreshold.Days) ? value.Day : 1,
                ((int)timeCutThreshold) <= ((int)TimeCutThreshold.Hours) ? value.Hour : 0,
                ((int)timeCutThreshold) <= ((int)TimeCutThreshold.Minutes) ? value.Minute : 0,
                ((int)timeCutThreshold) <= ((int)TimeCutThreshold.Seconds) ? value.Second : 0,
                ((int)timeCutThreshold) <= ((int)TimeCutThreshold.Milliseconds) ? value.Millisecond : 0);
        }
#endregion

        /// <summary>
        /// Method be used in control instances as delegate
        /// </summary>
        /// <param name="sender">sender of the event (control)</param>
        /// <param name="e">instance of the event argument</param>
        public static void CheckColumnWidth(ref object sender, ref ColumnWidthChangingEventArgs e)
        {
            // Cancelling the change keeps the old width, so a drag outside
            // MinColumnWidth..MaxColumnWidth (20..500) simply stops at the last accepted width.
            e.Cancel = (e.NewWidth < Defaults.MinColumnWidth || e.NewWidth > Defaults.MaxColumnWidth);
        }
        /// <summary>
        /// Method be used in control instances as delegate
        /// </summary>
        /// <param name="sender">sender of the event (control)</param>
        /// <param name="e">instance of the event argument</param>
        public static void CheckColumnWidth(ref object sender, ref ColumnWidthChangedEventArgs e)
        {
            // The sender must be a ListView; any other sender makes listView null and the next
            // call throws.
            ListView listView = sender as ListView;
            listView.BeginUpdate();
            // Setting Width below raises ColumnWidthChanged again, but the clamped width then lies
            // in range and the second call changes nothing.
            int width = listView.Columns[e.ColumnIndex].Width;
            if (width < Renridor.CardioGX.Engine.Defaults.MinColumnWidth)
            {
                listView.Columns[e.ColumnIndex].Width = Renridor.CardioGX.Engine.Defaults.MinColumnWidth;
            } 
            else if (width > Renridor.CardioGX.Engine.Defaults.MaxColumnWidth)
            {
                listView.Columns[e.ColumnIndex].Width = Renridor.CardioGX.Engine.Defaults.MaxColumnWidth;
            }
            listView.EndUpdate();
        }

        private const int ToStringMaxLength = 2048;
        public static Thread ExecuteThread(ThreadStart start)
        {
            // Background threads do not keep the process alive, so the work is cut off when the
            // application exits.
            Thread thread = new Thread(start);
            thread.IsBackground = true;
            thread.Start();
            return thread;
        }

        /// <summary>
        /// Method is used to search equality between objects.
        /// Target is to add overrided equals to entity classes.
        /// </summary>
        /// <param name="obj1">First argument</param>
        /// <param name="obj2">Second argument</param>
        /// <returns>Result of comparison</returns>
        public static bool Equals(object obj1, object obj2)
        {
            if (obj1 == null && obj2 == null)
            {
                return true;
            }
            else if (obj1 == null && obj2 != null || obj1 != null && obj2 == null)
            {
                return false;
            }
            else if (obj1.GetType() == obj2.GetType())
            {
                // Value types and strings rely on their own Equals; e.g. boxed 1 and boxed 1L
                // differ because their types differ.
                if (obj1.GetType().IsValueType)
                {
                    return obj1.Equals(obj2);
                }
                else if (obj1.GetType() == typeof(string))
                {
                    return obj1.Equals(obj2);
                }
                else if (obj1.GetType().IsArray)
                {
                    // Arrays are compared element by element with this same method, so nested
                    // arrays and entities recurse.
                    if ((obj1 as Array).Length == (obj2 as Array).Length)
                    {
                        for (int i = 0; i < (obj1 as Array).Length; i++)
                        {
                            if (!Equals((obj1 as Array).GetValue(i), (obj2 as Array).GetValue(i)))
                            {
                                return false;
                            }
                        }
                        return true;
                    }
                    return false;
                }
                else
                {
                    // Other reference types are compared by their public instance properties,
                    // recursively. A type with no public properties always counts as equal, and a
                    // cyclic object graph recurses without end.
                    PropertyInfo[] propertiesObj1 = obj1.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty);
                    if (propertiesObj1.Length > 0)
                    {
                        for (int i = 0; i < propertiesObj1.Length; i++)
                        {
                            if (propertiesObj1[i].GetIndexParameters().Length == 0 &&
                                !Equals(propertiesObj1[i].GetValue(obj1, null), propertiesObj1[i].GetValue(obj2, null)))
                            {
                                return false;
                            }
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Method is used to print properties of objects.
        /// Target is to debug visualization.
        /// </summary>
        /// <returns>Result of print</returns>
        public static string ToString(object item, string name)
        {
            string s = String.Empty;
            if (!String.IsNullOrEmpty(name))
            {
                s = name + "=";
            }
            else if (item != null)
            {
                s = item.GetType().Name + "=";
            }
            // Strings are IEnumerable of char and are excluded here so they print as text instead
            // of a list of characters.
            if (item is IEnumerable && !(item is string))
            {
                s += "{";
                foreach (object subitem in (item as IEnumerable))
                {
                    s += ToString(subitem, null) + "; ";
                    // The limit is checked after each element is appended, so the result can run
                    // one element plus "..." past 2048 characters.
                    if (s.Length > ToStringMaxLength)
                    {
                        s += "...";
                        break;
                    }
                }
                // Removes the trailing "; " left after the last element.
                s = s.TrimEnd(new char[]{';', ' '}) + "}";
            }
            else if (item != null && !item.GetType().IsSealed)
            {
                PropertyInfo[] properties = item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty);
                if (properties.Length > 0)
                {
                    s += "{";
                    // A property getter that throws ends the listing early; the properties printed
                    // so far are kept.
                    try
                    {
                        foreach (PropertyInfo pi in properties)
                        {
                            s += ToString(pi.GetValue(item, null), pi.Name) + "; ";
                        }
                    }
                    catch
                    {
                    }
                    s = s.TrimEnd(new char[] { ';', ' ' }) + "}";
                }
                else
                {
                    // A value named "Address" is also printed in hexadecimal. The cast to ulong
                    // succeeds only for a boxed ulong and throws for any other type.
                    if (s == "Address=")
                    {
                        s += item + " (" + ((ulong)item).ToString("X") +")";
                    }
                    else
                    {
                        s += item;
                    }
                }
            }
            else if (s == "Address=")
            {
                s += item + " (" + ((ulong)item).ToString("X") + ")";
            }
            else
            {
                s += item;
            }
            return s.TrimEnd(new char[] { ';', ' ' });
        }

        /// <summary>
        /// Helper method for unboxing 2-demensional arrays from serice
        /// </summary>
        /// <param name="i">Count of 1 dem</param>
        /// <param name="j">Count of 2 dem</param>
        /// <returns></returns>
        public static System.UInt64[][] InitializeArrayUlong(int i, int j)
        {
            // Builds a jagged array of i rows, each holding j zeros. A negative i or j throws
            // OverflowException.
            System.UInt64[][] array = new System.UInt64[i][];
            for (int k = 0; k < i; k++)
            {
                array[k] = new System.UInt64[j];
            }
            return array;
        }

        /// <summary>
        /// Helper method for unboxing 2-demensional arrays from serice
        /// </summary>
        /// <param name="i">Count of 1 dem</param>
        /// <param name="j">Count of 2 dem</param>
        /// <returns></returns>
        public static object[][] InitializeArray(int i, int j)
        {
            object[][] array = new object[i][];
            for (int k = 0; k < i; k++)
            {
                array[k] = new object[j];
            }
            return array;
        }

        /// <summary>
        /// Helper method for getting registered (not cached) entities
        /// </summary>
        /// <param name="items">List of base entities</param>
        /// <returns>List of registered entities</returns>
        internal static List<StoredEntity> GetRegistered(List<StoredEntity> items)
        {
            // Entities with an Id have been stored; those without one exist only in the cache.
            return items.FindAll(
                (StoredEntity _item) =>
                {
                    return _item.Id.HasValue;
                });
        }
        /// <summary>
        /// Helper method for getting unregistered (cached) entities
        /// </summary>
        /// <param name="items">List of base entities</param>
        /// <returns>List of unregistered entities</returns>
        internal static List<StoredEntity> GetUnregistered(List<StoredEntity> items)
        {
            return items.FindAll(
                (StoredEntity _item) =>
                {
                    return !_item.Id.HasValue;
                });
        }

        /// <summary>
        /// Class to get and sets application settings wich are readable and writeable in runtime
        /// </summary>
        public static class AppSettings
        {
            const string BaseStationAddressKey = "BaseStationAddress";
            const string InnerServiceAddressKey = "Team2InnerServiceAddress";
            const string ClearHardwareInfoOnStartupKey = "ClearHardwareInfoOnStartup";

            /// <summary>
            /// Gets or sets server address of base station
            /// </summary>
            public static string BaseStationAddress
            {
                get
                {
                    return ConfigurationManager.AppSettings[BaseStationAddressKey];
                }
                set
                {
                    UpdateAppSettings(BaseStationAddressKey, value);
                }
            }

            /// <summary>
            /// Gets or sets an address of FrontDB inner service
            /// </summary>
            public static string InnerServiceAddress
            {
                get
                {
                    return ConfigurationManager.AppSettings[InnerServiceAddressKey];
                }
                set
                {
                    UpdateAppSettings(InnerServiceAddressKey, value);
                }
            }

            /// <summary>
            /// Gets or sets value whether to clear hardware info records on engine startup or not
            /// </summary>
            public static bool ClearHardwareInfoOnStartup
            {
                get
                {
                    bool result = false;
                    // An absent or unparsable value is read as false.
                    if (!Boolean.TryParse(ConfigurationManager.AppSettings[ClearHardwareInfoOnStartupKey], out result))
                    {
                        //if parameter missing - save it to the config with default false value
                        UpdateAppSettings(ClearHardwareInfoOnStartupKey, result.ToString());
                        Logger.TraceInformation("ClearHardwareInfoOnStartup parameter updated because it was empty");
                    }
                    return result;
                }
                set
                {
                    UpdateAppSettings(ClearHardwareInfoOnStartupKey, value.ToString());
                }
            }

            /// <summary>
            /// Saves parameter to XML config file
            /// </summary>
            /// <param name="key">Parameter key</param>
            /// <param name="value">Parameter value</param>
            private static void UpdateAppSettings(string key, string value)
            {
                try
                {
                    // Opens the executable's own .config file, which must be writable by the
                    // process.
                    Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

                    // Remove followed by Add replaces an existing value instead of joining the new
                    // value onto the old one with a comma.
                    if (configuration.AppSettings.Settings[key] != null)
                    {
                        configuration.AppSettings.Settings.Remove(key);
                    }

                    configuration.AppSettings.Settings.Add(key, value);
                    configuration.Save(ConfigurationSaveMode.Modified);

                    // Without the refresh, ConfigurationManager.AppSettings would keep returning
                    // the cached values until restart.
                    ConfigurationManager.RefreshSection(configuration.AppSettings.SectionInformation.Name);
                }
                catch (ConfigurationErrorsException e)
                {
                    // Access denied is rethrown as the bare UnauthorizedAccessException so callers
                    // can catch it by that type.
                    if (e.InnerException is UnauthorizedAccessException)
                    {
                        throw e.InnerException;
                    }
                    throw e;
                }
            }

            public static string SessionLogPath
            {
                get
                {
                    // Ends with a directory separator, so the result names a folder inside the
                    // common user documents folder.
                    string path = Path.GetFullPath(Path.Combine(
                        CardioGXSettingsService.CommonUserDocumentsPath,
                        string.Format("Renridor Cardio GX{0}", Path.DirectorySeparatorChar)));
                    return path;
                }
            }

            public static string SessionLogFileName
            {
                get
                {
                    string fileName = "Sessions.csv";
                    // SessionLogPath already ends with a separator, so the joined path contains
                    // two separators before the file name.
                    return SessionLogPath + Path.DirectorySeparatorChar + fileName;
                }
            }
        }
    }
}
