/*
 * Shows a standard Windows message box through a host form. The static Show overloads fill in
 * defaults and all lead to the six-argument overload. That overload builds a private instance
 * holding the options and shows it over the parent with ShowDialog. When the base form raises
 * ShowChild, the handler opens MessageBox.Show owned by this form and passes the chosen button to
 * ChildClosed. The caller receives whatever the host form's ShowDialog returns.
 */
using System;
using System.Windows.Forms;
using Renridor.CardioGX.Engine;
using Renridor.CardioGX.UI.Controls.Dialogs;

namespace Renridor.CardioGX.UI.Controls.Dialogs
{
    public class AlphaMessageBox : AlphaFormBase
    {
        private string _text = string.Empty;
        private string _caption = string.Empty;
        private MessageBoxButtons _buttons = MessageBoxButtons.OK;
        private MessageBoxIcon _icon = MessageBoxIcon.None;
        private MessageBoxDefaultButton _defaultButton = MessageBoxDefaultButton.Button1;

        private AlphaMessageBox(string text, string caption, MessageBoxButtons buttons, 
            MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            _text = text;
            _caption = caption;
            _buttons = buttons;
            _icon = icon;
            _defaultButton = defaultButton;

            // The handler is attached only after the options are stored, so the message box always
            // sees the values passed to Show.
            this.ShowChild += new EventHandler(AlphaMessageBox_ShowChild);
        }

        void AlphaMessageBox_ShowChild(object sender, EventArgs e)
        {
            DialogResult result = MessageBox.Show(this, _text, _caption, _buttons, _icon, _defaultButton);
            // The user's choice is wrapped in EventArgs<DialogResult> and handed to the base
            // form's ChildClosed.
            ChildClosed(this, new Engine.EventArgs<DialogResult>(result));
        }

        #region Esposed methods

        public static DialogResult Show(IWin32Window parent, string text)
        {
            // A null caption passes unchanged down the chain to MessageBox.Show.
            return Show(parent, text, null);
        }

        public static DialogResult Show(IWin32Window parent, string text, string caption)
        {
            return Show(parent, text, caption, MessageBoxButtons.OK);
        }

        public static DialogResult Show(IWin32Window parent, string text, string caption,
            MessageBoxButtons buttons)
        {
            return Show(parent, text, caption, buttons, MessageBoxIcon.None);
        }
        
        public static DialogResult Show(IWin32Window parent, string text, string caption,
            MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Show(parent, text, caption, buttons, icon, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult Show(IWin32Window parent, string text, string caption,
            MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            AlphaMessageBox msgBox = new AlphaMessageBox(text, caption, buttons, icon, defaultButton);
            return msgBox.ShowDialog(parent);
            
        }
        #endregion
    }
}
