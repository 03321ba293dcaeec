/*
 * A TextBox subclass adding nothing; its constructor only calls base.
 */
using System.Windows.Forms;

namespace Renridor.CardioGX.UI.Controls.CommonControls
{
    public class TextBoxBase : TextBox
    {
        public TextBoxBase() : base()
        {
        }
    }
}
