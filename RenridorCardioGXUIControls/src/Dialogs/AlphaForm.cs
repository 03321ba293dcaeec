/*
 * Covers the screen with a maximized, borderless black window at 0.7 opacity. When ShowChild
 * fires, it shows a caller-supplied form modally on top and reports that form's DialogResult
 * through ChildClosed.
 */
using System;
using System.Windows.Forms;
using Renridor.CardioGX.Engine;

namespace Renridor.CardioGX.UI.Controls.Dialogs
{
    public partial class AlphaForm : AlphaFormBase
    {
        public AlphaForm(Form childForm)
        {
            if (childForm == null)
            {
                throw (new ArgumentNullException("childForm"));
            }
            InitializeComponent();

            this._childForm = childForm;
            // The child's opacity is saved and then zeroed so the child stays invisible until
            // AlphaForm_ShowChild restores the saved value.
            this._oldChildOpacity = this._childForm.Opacity;
            this._childForm.Opacity = 0;

            this.ShowChild += new EventHandler(AlphaForm_ShowChild);
        }

        #region Fields

        private Form _childForm;
        private double _oldChildOpacity;

        #endregion

        DialogResult childDialogResult;
        void AlphaForm_ShowChild(object sender, EventArgs e)
        {
            this._childForm.Opacity = this._oldChildOpacity;
            // ShowDialog blocks until the child closes, so ChildClosed is raised only afterwards,
            // with the final result.
            childDialogResult = this._childForm.ShowDialog(this);
            ChildClosed(this, new Renridor.CardioGX.Engine.EventArgs<DialogResult>(childDialogResult));
        }
    }
}
