/*
 * Event data holding an integer's value before and after a change; the constructor fixes both, and
 * they are exposed only through read-only properties.
 */
using System;

namespace Renridor.CardioGX.UI.Controls
{
    public class IntegerValueEventArgs : EventArgs
    {
        private int _oldValue;
        private int _newValue;

        public IntegerValueEventArgs(int oldValue, int newValue)
        {
            _oldValue = oldValue;
            _newValue = newValue;
        }

        public int OldValue
        {
            get { return _oldValue; }
        }

        public int NewValue
        {
            get { return _newValue; }
        }
    }
}
