/*
 * Wraps a standard numeric up-down that fills the control, with an auto-sized unit label docked to
 * its right and hidden by default. Most properties pass straight through to the inner control.
 * Value clamps into Minimum..Maximum, and Decimals stays 0 unless AllowDecimalValue is set first,
 * so the order of assignment matters. Each inner value change is raised again as ValueChanged,
 * with the old value from _lastValue and the new one, both truncated to int. EndInit resets
 * _lastValue.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Renridor.CardioGX.UI.Controls.UserControls
{
    /// <summary>
    /// Old and new value of a numeric up-down, as whole numbers.
    /// </summary>
    public class NumericUpDownEventArgs : EventArgs
    {
        public NumericUpDownEventArgs(int oldValue, int newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public int OldValue { get; private set; }
        public int NewValue { get; private set; }
    }

    /// <summary>
    /// A numeric up-down on the skin's background, with an optional unit label after the number.
    /// </summary>
    public class SkinnedNumericUpDown : UserControl, ISupportInitialize
    {
        private readonly System.Windows.Forms.NumericUpDown _upDown = new System.Windows.Forms.NumericUpDown();
        private readonly Label _unitLabel = new Label();
        /// <summary>
        /// Previous value, reported as OldValue. Only the change handler and EndInit update it.
        /// </summary>
        private decimal _lastValue;
        private bool _allowDecimalValue;

        public event EventHandler<NumericUpDownEventArgs> ValueChanged;

        public SkinnedNumericUpDown()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            _unitLabel.AutoSize = true;
            _unitLabel.Dock = DockStyle.Right;
            _unitLabel.Visible = false;
            _upDown.Dock = DockStyle.Fill;
            _upDown.ValueChanged += UpDownValueChanged;
            Controls.Add(_upDown);
            // Docking runs from the last-added control backwards, so the label claims the right
            // edge first and the Fill control takes what is left.
            Controls.Add(_unitLabel);
        }

        public SkinnedNumericUpDown(IContainer container)
            : this()
        {
            if (container == null)
                throw new ArgumentNullException("container");
            // The container now owns this control and disposes it along with its other components.
            container.Add(this);
        }

        public decimal Value
        {
            get { return _upDown.Value; }
            // Out-of-range input is clamped rather than rejected. For example, with range 0..99, a
            // value of 120 becomes 99 and -5 becomes 0.
            set { _upDown.Value = Math.Max(_upDown.Minimum, Math.Min(_upDown.Maximum, value)); }
        }

        public decimal Minimum
        {
            get { return _upDown.Minimum; }
            set { _upDown.Minimum = value; }
        }

        public decimal Maximum
        {
            get { return _upDown.Maximum; }
            set { _upDown.Maximum = value; }
        }

        public decimal Increment
        {
            get { return _upDown.Increment; }
            set { _upDown.Increment = value; }
        }

        public int Decimals
        {
            get { return _upDown.DecimalPlaces; }
            // If AllowDecimalValue is false, any value becomes 0. Setting Decimals to 2 and only
            // then enabling decimals still leaves 0.
            set { _upDown.DecimalPlaces = _allowDecimalValue ? value : 0; }
        }

        /// <summary>
        /// Without it the value has no decimals.
        /// </summary>
        public bool AllowDecimalValue
        {
            get { return _allowDecimalValue; }
            set
            {
                _allowDecimalValue = value;
                // Turning decimals off resets DecimalPlaces to 0. Turning them back on does not
                // restore the earlier count.
                if (!value)
                    _upDown.DecimalPlaces = 0;
            }
        }

        public string MeasureUnits
        {
            get { return _unitLabel.Text; }
            set { _unitLabel.Text = value; }
        }

        public bool VisibleUnitLabel
        {
            get { return _unitLabel.Visible; }
            set { _unitLabel.Visible = value; }
        }

        public override string Text
        {
            get { return _upDown.Text; }
            set { _upDown.Text = value; }
        }

        private void UpDownValueChanged(object sender, EventArgs e)
        {
            decimal old = _lastValue;
            // The cast truncates, so 2.7 is reported as 2.
            _lastValue = _upDown.Value;
            if (ValueChanged != null)
                ValueChanged(this, new NumericUpDownEventArgs((int)old, (int)_upDown.Value));
        }

        public void BeginInit()
        {
            ((ISupportInitialize)_upDown).BeginInit();
        }

        public void EndInit()
        {
            ((ISupportInitialize)_upDown).EndInit();
            // Resynchronises after initialisation, so the first later change reports the value set
            // during init as its old value.
            _lastValue = _upDown.Value;
        }
    }
}
