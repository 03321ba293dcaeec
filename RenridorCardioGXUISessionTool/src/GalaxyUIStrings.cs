/*
 * Gives the tool's texts by name. One ResourceManager is created on first use and reused. Each
 * property looks its string up again on every read, in the current UI culture.
 */
namespace Renridor.CardioGX.UI.SessionTool
{
    /// <summary>
    /// The SessionTool's texts, from GalaxyUIStrings.resx in the current UI culture.
    /// </summary>
    internal class GalaxyUIStrings
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // Built on the first read of a text; later reads reuse this manager.
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("Renridor.CardioGX.UI.SessionTool.GalaxyUIStrings", typeof(GalaxyUIStrings).Assembly);
                return resourceMan;
            }
        }

        private static string Get(string name)
        {
            // The culture is read on each call, so texts read after a UI culture change come in
            // the new language. ResourceManager returns null for a name it cannot find.
            return ResourceManager.GetString(name, global::System.Globalization.CultureInfo.CurrentUICulture);
        }

        internal static string str_already_running { get { return Get("str_already_running"); } }
        internal static string str_already_running_header { get { return Get("str_already_running_header"); } }
        internal static string str_hr_data_transfer_failed_text { get { return Get("str_hr_data_transfer_failed_text"); } }
        internal static string str_hr_data_transfer_failed_retry_text { get { return Get("str_hr_data_transfer_failed_retry_text"); } }
        internal static string str_hr_data_transfer_failed_delete_text { get { return Get("str_hr_data_transfer_failed_delete_text"); } }
        internal static string str_application_unexpected_error { get { return Get("str_application_unexpected_error"); } }
        internal static string str_application_unexpected_error_header { get { return Get("str_application_unexpected_error_header"); } }
    }
}
