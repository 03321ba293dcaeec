using System;
using System.Drawing;
using System.Windows.Forms;

namespace Renridor.CardioGX.UI.Controls.CommonControls
{
    /// <summary>
    /// Represents a base class of ProgressBar control
    /// </summary>
    public class ProgressBarBase : UserControl
    {
        //To store a styles for paninting background
        private SolidBrush brushBar;
        private SolidBrush brushBackground;
        //To store a draw border pen
        private Pen penBorder;
        //To store the x coordinate for movable bar
        private int barX;
        //To store the width of movable bar
        private int barWidth = 25;
        private int barWidthDefault = 25;
        //To store the boolen value to say that it shoud be moved forvard or not
        private bool moveForvard = true;
        //To store the offset for movable bar
        private int offset = 2;
        //To store a timer
        private Timer tm;

        //Constructor
        /// <summary>
        /// Initializes a new instance of the ProgressBar class
        /// </summary>
        public ProgressBarBase()
        {
            // UserPaint makes OnPaint draw the whole control.
            SetStyle(ControlStyles.UserPaint, true);

            penBorder = new Pen(Color.Black, 0.1f);
            tm = new Timer();
            // Each tick only invalidates the control, and the bar moves in OnPaint. The real tick
            // rate is bounded by the message loop, not by this 1 ms interval.
            tm.Interval = 1;
            tm.Tick += new EventHandler(tm_Tick);
        }

        /// <summary>
        /// Gets or sets the bar width
        /// </summary>
        [System.ComponentModel.DefaultValue(25)]
        [System.ComponentModel.Category("Appearance")]
        public int BarWidth
        {
            get
            {
                return barWidth;
            }
            set
            {
                // A width reaching the control's width falls back to 25 so the bar can still
                // travel. This is checked only at set time, so a later resize is not rechecked.
                if (value >= this.Width)
                {
                    barWidth = barWidthDefault;
                }
                else
                {
                    barWidth = value;
                }
            }
        }


        /// <summary>
        /// Draws the current control
        /// </summary>
        /// <param name="e">The System.Windows.Forms.PaintEventArgs</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // The clip rectangle may be only part of the control, so the background is filled only
            // there.
            Rectangle r = e.ClipRectangle;
            Rectangle barRectangle = new Rectangle(barX, 0, barWidth, this.Height);

            // Brushes are replaced only when ForeColor or BackColor has changed since the last
            // paint.
            if(brushBar == null || brushBar.Color != this.ForeColor)
            {
                if (brushBar != null) brushBar.Dispose();
                brushBar = new SolidBrush(this.ForeColor);
            }

            if (brushBackground == null || brushBackground.Color != this.BackColor)
            {
                if (brushBackground != null) brushBackground.Dispose();
                brushBackground = new SolidBrush(this.BackColor);
            }
            
            e.Graphics.FillRectangle(brushBackground, r);
            e.Graphics.FillRectangle(brushBar, barRectangle); 
            e.Graphics.DrawLine(penBorder, barX, 0, barX, this.Height);
            e.Graphics.DrawLine(penBorder, barX + BarWidth, 0, barX + BarWidth, this.Height);

            // The position advances on every paint, not only on timer ticks, so any repaint moves
            // the bar by offset pixels.
            if (moveForvard)
            {
                barX += offset;
            }
            else
            {
                barX = barX - offset;
            }

            // Direction flips after the step. With Width 100 and BarWidth 25 the bar turns back
            // once barX reaches 76, so its edge passes the right side by one pixel.
            if (barX <= 0)
            {
                moveForvard = true;
            }
            else if (barX + BarWidth >= this.Width)
            {
                moveForvard = false;
            }
        }

        /// <summary>
        /// Repaints the current control
        /// </summary>
        /// <param name="sender">The sender object of tick events</param>
        /// <param name="e">he EventArgs that contains the event data</param>
        private void tm_Tick(object sender, EventArgs e)
        {
            this.Invalidate();
        }

        /// <summary>
        /// Starts the repaintin the current control
        /// </summary>
        public void Start()
        {
            tm.Start();
        }

        /// <summary>
        /// Stops the repaintin the current control
        /// </summary>
        public void Stop()
        {
            // Stopping leaves the bar where it was last drawn.
            tm.Stop();
        }

        /// <summary>
        /// Releases the timer and drawing resources of the current control
        /// </summary>
        /// <param name="disposing">true to release managed resources</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                tm.Stop();
                tm.Dispose();
                penBorder.Dispose();
                if (brushBar != null) brushBar.Dispose();
                if (brushBackground != null) brushBackground.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
