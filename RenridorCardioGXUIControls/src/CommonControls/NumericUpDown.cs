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

        public NumericUpDown()
        {
            // Forwards every text change of the child control at index 1 as ValueChanged, but only
            // while UserEdit is set, so text changes made while UserEdit is false raise nothing
            // through this handler.
            this.Controls[1].TextChanged += (sender, e) => { if (UserEdit) OnValueChanged(new System.EventArgs()); };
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
