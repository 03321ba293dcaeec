/*
 * Carries one flag with an event, telling handlers whether a date/time up-down value changed
 * through its arrow buttons rather than some other way.
 */
using System;

namespace Renridor.CardioGX.UI.Controls.CommonControls
{
    public class DateTimeNumericUpDownEventArgs : EventArgs
    {
        private bool valueChangedWithArrows;

        public DateTimeNumericUpDownEventArgs(bool valueChangedWithArrows)
        {
            this.valueChangedWithArrows = valueChangedWithArrows;
        }

        public bool ValueChangedWithArrows
        {
            get { return this.valueChangedWithArrows; }
        }
    }
}
