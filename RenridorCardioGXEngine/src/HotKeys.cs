using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Renridor.CardioGX.Engine
{
    /// <summary>
    /// Hot keys support
    /// </summary>
    public static class HotKeys
    {
        /// <summary>
        /// Internal hot key ID
        /// </summary>
        private const int HOTKEY_ID = 31197;

        /// <summary>
        /// Hot key modifiers supported by message processing
        /// </summary>
        private enum KeyModifiers
        {
            None = 0,
            Alt = 1,
            Control = 2,
            Shift = 4,
            Windows = 8,
        }

        /// <summary>
        /// Hot key processing code in message processing
        /// </summary>
        public const int WM_HOTKEY = 0x312;
        
        /// <summary>
        /// Registers hotkey with OS
        /// </summary>
        /// <param name="hWnd">Captured form handle</param>
        /// <param name="id">Hot key internal id</param>
        /// <param name="fsModifiers">Modifiers type</param>
        /// <param name="vk">Character itself</param>
        /// <returns>Success or fail</returns>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, KeyModifiers fsModifiers, Keys vk);

        /// <summary>
        /// Unregisters hotkey from OS
        /// </summary>
        /// <param name="hWnd">Captured form handle</param>
        /// <param name="id">Hot key internal id</param>
        /// <returns>Success or fail</returns>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        /// <summary>
        /// Gets actual thread window handle
        /// </summary>
        /// <returns></returns>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr GetActiveWindow();

        /// <summary>
        /// Registers hot key for main form
        /// </summary>
        /// <param name="form">Main form</param>
        /// <param name="key">Key to use as hotkey</param>
        public static void RegisterHotKey(Form form, Keys key)
        {
            // Every registration uses the single fixed ID, so registering again replaces nothing
            // and the operating system refuses the second registration. The returned failure is
            // ignored.
            RegisterHotKey(form.Handle, HOTKEY_ID, KeyModifiers.None, key);
        }

        /// <summary>
        /// Unregisters hotkey from main form
        /// </summary>
        /// <param name="form">Main form</param>
        public static void UnregisterHotKey(Form form)
        {
            UnregisterHotKey(form.Handle, HOTKEY_ID);
        }

        /// <summary>
        /// Checks whether the application is active
        /// </summary>
        /// <returns>Truth if so, false otherwise</returns>
        public static bool ApplicationIsActive()
        {
            bool result = false;
            // GetActiveWindow returns only windows of the calling thread's message queue, so this
            // must run on the UI thread to be meaningful.
            IntPtr windowHandle = GetActiveWindow();
            foreach (Form form in Application.OpenForms)
            {
                // Reading Handle creates the handle of any open form that does not have one yet.
                if (form.Handle == windowHandle)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }
    }
}
