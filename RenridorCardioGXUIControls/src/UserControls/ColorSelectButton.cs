/*
 * A button that paints a block of its BackColor with a darker outline over the standard button
 * rendering each time it paints.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Renridor.CardioGX.UI.Controls.UserControls
{
    public class ColorSelectButton : System.Windows.Forms.Button
    {
        private IContainer components;

        public ColorSelectButton()
        {
            InitializeComponent();
            SetStyle(ControlStyles.ResizeRedraw, true); // OnPaint() gets called when the Control is resized (even if bigger)
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            // Inset of 1.5 pixels, used as the fill's start point and as the outline pen width;
            // the fill runs to Width and Height and is clipped at the control's edge.
            float offSet = 1.5f;
            SolidBrush solid = new SolidBrush(this.BackColor);
            pevent.Graphics.FillRectangle(solid, offSet, offSet, this.Width, this.Height);
            // The outline starts at 1,1 and shrinks by the inset, so width 100 puts its right edge
            // at 99.5, inside the control.
            Pen pen1 = new Pen(ControlPaint.Dark(this.BackColor), offSet);
            pevent.Graphics.DrawRectangle(pen1, 1, 1, this.Width - offSet, this.Height - offSet);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
