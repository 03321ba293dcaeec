/*
 * A tab control that paints its own page border and tab headers. OnPaint copies the selected
 * page's bounds to the other pages once, grows that rectangle, fills and outlines it, stores it in
 * borderRectangle, then calls DrawTab for each tab. DrawTab relies on that stored rectangle from
 * the same paint pass to place and size each header, fills and outlines it as a rectangle or
 * rounded shape, and draws its text through DrawHeaderText, rotated for side alignment. Most
 * property setters only store the value, so changes show on the next repaint.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace Renridor.CardioGX.UI.Controls.CommonControls
{
    /// <summary>
    /// Provides a user defined tab control.
    /// </summary>
    public class TabControlShine : TabControl
    {
        /// <summary>
        /// Amounts the selected page rectangle grows on each side before its border is drawn;
        /// INFLATE_X also insets the line that hides the border under the active tab.
        /// </summary>
        const int INFLATE_X = 1;
        const int INFLATE_Y = 2;
        /// <summary>
        /// Top of the active header; inactive headers start ySizeDifference lower, e.g. y=1 for
        /// active and y=3 for inactive, so the active tab looks taller.
        /// </summary>
        int yPageActive = 1;
        int ySizeDifference = 2;
        /// <summary>
        /// Active header text is lifted 2 pixels; inactive text keeps the header's own vertical
        /// position.
        /// </summary>
        int textActiveYOffset = -2;
        int textInactiveYOffset = 0;
        /// <summary>
        /// Offset of the light shadow drawn under the text of a disabled tab.
        /// </summary>
        int disabledTextOffset = 1;
        /// <summary>
        /// Set after the first paint that has a selected tab, so page bounds are copied only once.
        /// </summary>
        bool initPagesSize;
        /// <summary>
        /// Alpha applied to every inactive tab border, and to the inactive fill and text when no
        /// explicit color is set.
        /// </summary>
        byte inactiveTabAlpha = 255;
        /// <summary>
        /// Written by OnPaint before the tab loop and read by DrawTab; it holds the grown selected
        /// page rectangle.
        /// </summary>
        Rectangle borderRectangle = Rectangle.Empty;
        StringFormat headerFormat = new StringFormat();
        Color tabBorderColor = Color.Empty;
        Color inactiveTabColor = Color.Empty;
        Color activeTabTextColor = Color.White;
        Color inactiveTabTextColor = Color.FromArgb(153, 153, 153);
        /// <summary>
        /// Empty means the BackColor getter falls back to the parent's or default color.
        /// </summary>
        Color backcolor = Color.Empty;
        ButtonBorderStyle borderStyle = ButtonBorderStyle.Solid;
        TabBorderStyle tabStyle;
        int radius = 5;
        int tabLeftMargin;
        /// <summary>
        /// Created by InitializeComponent and released in Dispose.
        /// </summary>
        IContainer components;

        /// <summary>
        /// Gets or sets the border color of tabs.
        /// </summary>
        [DefaultValue(typeof(Color), "Empty")]
        public Color TabBorderColor
        {
            get { return tabBorderColor; }
            set
            {
                // No Invalidate here, so a new border color shows only on the next repaint.
                tabBorderColor = value;
            }
        }

        /// <summary>
        /// Gets or sets border style of tab controls.
        /// </summary>
        [DefaultValue(typeof(ButtonBorderStyle), "Solid")]
        public ButtonBorderStyle BorderStyle
        {
            get { return borderStyle; }
            set
            {
                borderStyle = value;
            }
        }

        /// <summary>
        /// Gets or sets the left margin of first tab.
        /// </summary>
        [DefaultValue(0)]
        [Browsable(true)]
        [Description("The left margin of first tab.")]
        public int TabLeftMargin
        {
            get { return tabLeftMargin; }
            set
            {
                tabLeftMargin = value;
            }
        }

        /// <summary>
        /// Gets or sets the header color of inactive tabs.
        /// </summary>
        [DefaultValue(typeof(Color), "Empty")]
        [Browsable(true)]
        [Description("The color of inactive tab.")]
        public Color InactiveTabColor
        {
            get
            { return inactiveTabColor; }
            set
            {
                // A set color replaces the alpha-scaled page color for inactive fills; the alpha
                // returns to 255 so inactive borders become opaque.
                inactiveTabColor = value;
                inactiveTabAlpha = 255;
            }
        }

        /// <summary>
        /// Gets or sets the inactive color of tab header.
        /// </summary>
        [DefaultValue(255)]
        [Description("Alpha color of inactive tab header.")]
        [Browsable(true)]
        public byte InactiveTabAlpha
        {
            get { return inactiveTabAlpha; }
            set
            {
                // Clearing the color makes inactive fills use the page back color at this alpha.
                inactiveTabAlpha = value;
                inactiveTabColor = Color.Empty;
            }
        }

        /// <summary>
        /// Gets or sets the round radius of tabs if tab style is equals to TabBorderStype.Rounded.
        /// </summary>
        [Browsable(true)]
        [Description("The radius of tabs corners.")]
        [DefaultValue(5)]
        public int TabRoundRadius
        {
            get { return radius; }
            set
            {
                // Read only when TabStype is Rounded.
                radius = value;
            }
        }

        /// <summary>
        /// Gets or sets the tab style.
        /// </summary>
        [DefaultValue(typeof(TabBorderStyle), "Rectangle")]
        [Browsable(true)]
        [Description("Style of tab border.")]
        public TabBorderStyle TabStype
        {
            get { return tabStyle; }
            set
            {
                tabStyle = value;
            }
        }

        /// <summary>
        /// Gets or sets the font color of active tab header.
        /// </summary>
        [Browsable(true)]
        [Description("The font color of active tab header.")]
        [DefaultValue(typeof(Color), "White")]
        public Color ActiveTabTextColor
        {
            get { return activeTabTextColor; }
            set { activeTabTextColor = value; }
        }

        /// <summary>
        /// Gets or sets the font color of inactive tab header.
        /// </summary>
        [DefaultValue(typeof(Color), "153;153;153")]
        [Description("The background color used to display text and graphics in a control.")]
        [Browsable(true)]
        public Color InactiveTabTextColor
        {
            get { return inactiveTabTextColor; }
            set { inactiveTabTextColor = value; }
        }
        /// <summary>
        /// Gets or sets the background color.
        /// </summary>
        [Description("The background color used to display text and graphics in a control.")]
        [Browsable(true)]
        [DefaultValue(typeof(Color), "Control.DefaultBackColor")]
        public override Color BackColor
        {
            get
            {
                // An Empty stored color means the control inherits its parent's color, or the
                // default when it has no parent.
                if (backcolor.Equals(Color.Empty))
                {
                    if (Parent == null)
                    {
                        return DefaultBackColor;
                    }
                    else
                    {
                        return Parent.BackColor;
                    }
                }
                else
                {
                    return backcolor;
                }
            }
            set
            {
                // An unchanged value returns early, with no repaint and no BackColorChanged event.
                if (backcolor.Equals(value))
                { return; }

                backcolor = value;

                Invalidate();
                // Raises BackColorChanged after the new color is stored and a repaint is queued.
                base.OnBackColorChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Initialized a new instance of the TabControlShine class.
        /// </summary>
        public TabControlShine()
        {
            InitializeComponent();

            // UserPaint hands all drawing to OnPaint; double buffering with painting only in
            // WM_PAINT limits flicker, and ResizeRedraw repaints on every resize.
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

            InitControl();
        }

        /// <summary>
        /// Initializes the control.
        /// </summary>
        void InitControl()
        {
            // This format is used only when side tabs draw text with DrawString.
            headerFormat.Alignment = StringAlignment.Center;
            headerFormat.LineAlignment = StringAlignment.Center;
        }

        /// <summary>
        /// Raises the System.Windows.Forms.TabControl.SelectedIndexChanged event.
        /// </summary>
        /// <param name="e">The System.EventArgs that contains the event data.</param>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            // The active tab looks different, so the whole control is repainted.
            Invalidate();
        }

        /// <summary>
        /// Raises the ParentBackColorChanged event.
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected override void OnParentBackColorChanged(EventArgs e)
        {
            base.OnParentBackColorChanged(e);
            // BackColor may be inherited from the parent, so a parent change needs a repaint.
            Invalidate();
        }

        /// <summary>
        /// Paints the control.
        /// </summary>
        /// <param name="e">The System.Windows.Forms.PaintEventArgs that contains the event data.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Rectangle r = ClientRectangle;

            // With no selected tab nothing beyond the base painting is drawn.
            if (SelectedTab == null || TabCount == 0)
            { return; }

            Rectangle pageR = SelectedTab.Bounds;

            int i = 0;

            # region Set the start pages bounds

            // On the first paint every other page gets the selected page's bounds.
            if (initPagesSize == false)
            {
                for (i = 0; i < TabPages.Count; i++)
                {
                    if (i != SelectedIndex)
                        TabPages[i].Bounds = pageR;
                }
                initPagesSize = true;
            }
            #endregion

            // Grows the page rectangle, e.g. (4,26,200,100) becomes (3,24,202,104).
            pageR.Inflate(INFLATE_X, INFLATE_Y);

            borderRectangle = pageR;

            TabPage tp = TabPages[SelectedIndex];

            // This brush fills the page and is then passed to each DrawTab, which overwrites its
            // color; it is disposed after the loop.
            SolidBrush background = new SolidBrush(tp.BackColor);

            e.Graphics.FillRectangle(background, pageR);

            ControlPaint.DrawBorder(e.Graphics, pageR, TabBorderColor, BorderStyle);

            for (int tabIndex = 0; tabIndex <= TabCount - 1; tabIndex++)
            {
                DrawTab(e.Graphics, TabPages[tabIndex], GetTabRect(tabIndex), background, headerFormat, SelectedIndex == tabIndex);
            }

            background.Dispose();
        }

        // In charge of painting tab headers, one by one...
        void DrawTab(Graphics gr, TabPage tp, Rectangle r, SolidBrush paintBrush, StringFormat sf, bool active)
        {
            int drawX;

            // The first tab starts at the border's left edge plus TabLeftMargin. E.g.
            // borderRectangle.X=3, r.X=2, width 60, margin 4: drawX=1, r.X=7, active width 59,
            // inactive width 51.
            if (TabPages.IndexOf(tp) == 0)
            {
                drawX = borderRectangle.X - r.X;
                r.X = borderRectangle.X + TabLeftMargin;
                r.Width = (active == true) ? r.Width - drawX : r.Width - TabLeftMargin * 2 - drawX;
            }
            else
            {
                // Other tabs grow by the margin on each side when active and shrink when inactive;
                // with margin 4 a 60-wide tab becomes 68 or 52 wide.
                r.Inflate((active) ? TabLeftMargin : -TabLeftMargin, 0);
            }

            // Headers end at the border's top, e.g. borderRectangle.Y=24 gives active y=1 height
            // 23 and inactive y=3 height 21.
            r.Y = (active) ? yPageActive : (yPageActive + ySizeDifference);
            r.Height = borderRectangle.Y - r.Y;

            Brush backcolor;
            Pen borderPen;

            if (active)
            {
                backcolor = new SolidBrush(tp.BackColor);
                borderPen = new Pen(TabBorderColor);
            }
            else
            {
                backcolor = (InactiveTabColor == Color.Empty) ? new SolidBrush(Color.FromArgb(inactiveTabAlpha, tp.BackColor)) : new SolidBrush(InactiveTabColor);

                // The inactive border always uses the alpha, even when InactiveTabColor is set.
                borderPen = new Pen(Color.FromArgb(inactiveTabAlpha, TabBorderColor));
            }

            // A style other than Rectangle or Rounded draws no header shape, only the text.
            switch (TabStype)
            {
                case TabBorderStyle.Rectangle:
                    gr.FillRectangle(backcolor, r);
                    gr.DrawRectangle(borderPen, r);

                    break;
                case TabBorderStyle.Rounded:
                    // Only the top two corners are requested rounded so the header joins the page
                    // border flat.
                    GraphicsPath gp = RoundedRectangle.Create(r, TabRoundRadius, RoundedRectangle.RectangleCorners.TopLeft | RoundedRectangle.RectangleCorners.TopRight);

                    gr.FillPath(backcolor, gp);
                    gr.DrawPath(borderPen, gp);

                    break;
            }

            if (active)
            {
                // Redraws the active tab's bottom edge in its fill color, inset by INFLATE_X, so
                // the tab merges with the page below it.
                borderPen.Brush = backcolor;
                gr.DrawLine(borderPen, r.Left + INFLATE_X, r.Bottom, r.Right - INFLATE_X, r.Bottom);
            }

            float tabTextAngle;
            PointF rotationCenter;

            // Side tabs are rotated 90 degrees on the right and 270 on the left about the header
            // center.
            if (Alignment == TabAlignment.Left || Alignment == TabAlignment.Right)
            {
                tabTextAngle = 90.0f;
                if (Alignment == TabAlignment.Left)
                    tabTextAngle = tabTextAngle + 180.0f;

                rotationCenter = new PointF((float)(r.Left + (r.Width >> 1)), (float)(r.Top + (r.Height >> 1)));

                gr.TranslateTransform(rotationCenter.X, rotationCenter.Y);
                gr.RotateTransform(tabTextAngle);

                // Re-expresses the header centered on the origin with width and height swapped,
                // e.g. (0,10,20,80) rotated about (10,50) becomes (-40,-10,80,20).
                r = new Rectangle(-(r.Height >> 1), -(r.Width >> 1), r.Height, r.Width);
            }

            // The page fore color stored here is the fallback text color below.
            paintBrush.Color = tp.ForeColor;

            Color tabTextColor = (active) ? ActiveTabTextColor : InactiveTabTextColor;

            // Text is shifted 1 pixel right and moved vertically by the active or inactive offset.
            Rectangle realTabHeaderRect = new Rectangle((r.X + 1), (active) ? r.Y + textActiveYOffset : r.Y + textInactiveYOffset, r.Width, r.Height);

            if (tp.Enabled)
            {
                // An Empty text color falls back to the page fore color, scaled by the alpha for
                // inactive tabs.
                if(tabTextColor == Color.Empty)
                {
                    tabTextColor = (active == true) ? paintBrush.Color : Color.FromArgb(inactiveTabAlpha, paintBrush.Color);
                }

                DrawHeaderText(gr, tp.Text, realTabHeaderRect, tabTextColor, sf);
            }
            else
            {
                // Disabled text is drawn twice, a light copy offset by disabledTextOffset and a
                // dark copy on top, giving an embossed look.
                DrawHeaderText(gr, tp.Text, new Rectangle((realTabHeaderRect.X + disabledTextOffset), (realTabHeaderRect.Y + disabledTextOffset), realTabHeaderRect.Width, realTabHeaderRect.Height), ControlPaint.LightLight(tp.BackColor), sf);
                DrawHeaderText(gr, tp.Text, realTabHeaderRect, ControlPaint.Dark(tp.BackColor), sf);
            }

            // The Graphics is shared by every tab and the later drawing, so the rotation must be
            // cleared here.
            if (Alignment == TabAlignment.Left || Alignment == TabAlignment.Right)
                gr.ResetTransform();

            // The fill brush and pen are created per tab, so they are disposed per tab.
            backcolor.Dispose();
            borderPen.Dispose();
        }

        // TextRenderer ignores rotation, so side tabs draw their text through GDI+.
        void DrawHeaderText(Graphics gr, string text, Rectangle rect, Color color, StringFormat sf)
        {
            if (Alignment == TabAlignment.Left || Alignment == TabAlignment.Right)
            {
                // Only this path uses the StringFormat, which centers the text in the rotated
                // rectangle.
                using (SolidBrush brush = new SolidBrush(color))
                    gr.DrawString(text, Font, brush, rect, sf);
            }
            else
                TextRenderer.DrawText(gr, text, Font, rect, color);
        }

        /// <summary>
        /// Indicates whether the background color should be persisted.
        /// </summary>
        /// <returns>False if the background color is Empty; otherwise, true.</returns>
        public bool ShouldSerializeBackColor()
        {
            return ((!backcolor.Equals(Color.Empty)));
        }

        /// <summary>
        /// Clears the stored color so BackColor falls back to the parent or default again and
        /// ShouldSerializeBackColor returns false.
        /// </summary>
        public override void ResetBackColor()
        {
            backcolor = Color.Empty;
            Invalidate();
        }

        /// <summary>
        /// Releases the resources used by the control.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The container is released only on an explicit dispose.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the container that Dispose releases.
        /// </summary>
        void InitializeComponent()
        {
            components = new Container();
        }
    }
}
