using System;
using System.ComponentModel;
namespace Renridor.CardioGX.UI.Controls.CommonControls
{
    /// <summary>
    /// Overriding NumericUpDown so it would call ValueChanged event only when user interact with number
    /// changing it, and not if assigned a value in code.
    /// By default ValueChanged is raised every time user changes value with UpDown controls and when user input new 
    /// value, as well as when program assignes a value.
    /// </summary>
    public class NumericUpDown : System.Windows.Forms.NumericUpDown
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private bool _buttonPressed;

        public NumericUpDown()
        {
            // Forwards every text change of the child control at index 1 as ValueChanged, but only
            // while UserEdit is set, so text changes made while UserEdit is false raise nothing
            // through this handler.
            this.Controls[1].TextChanged += (sender, e) => { if (UserEdit) base.OnValueChanged(new System.EventArgs()); };
        }

        public override void UpButton()
        {
            _buttonPressed = true;
            base.UpButton();
            _buttonPressed = false;
        }

        public override void DownButton()
        {
            _buttonPressed = true;
            base.DownButton();
            _buttonPressed = false;
        }

        /// <summary>
        /// Passes on only the step made by the up and down buttons, arrow keys or mouse wheel: a value
        /// assigned in code, or typed text taken as the value, raises nothing here.
        /// </summary>
        protected override void OnValueChanged(EventArgs e)
        {
            if (_buttonPressed && !UserEdit)
                base.OnValueChanged(e);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
