using System;
using System.Drawing;
using System.Windows.Forms;

namespace Renridor.CardioGX.UI.SessionTool
{
    /// <summary>
    /// Screen helpers of the club screen, done with what Windows Forms offers on every platform.
    /// </summary>
    internal static class WinAPI
    {
        /// <summary>
        /// Simulated user input that keeps the screen from blanking: the pointer is put where it
        /// already is.
        /// </summary>
        public static void SendInput()
        {
            Point position = Cursor.Position;
            Cursor.Position = position;
        }

        /// <summary>
        /// Makes the window cover its whole screen.
        /// </summary>
        public static void SetFullScreen(IntPtr hwnd)
        {
            var form = Control.FromHandle(hwnd) as Form;
            if (form == null)
                return;
            Rectangle screen = Screen.FromHandle(hwnd).Bounds;
            if (form.Bounds != screen)
                form.Bounds = screen;
        }
    }
}
