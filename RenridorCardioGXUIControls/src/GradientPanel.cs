/*
 * Paints the panel background as a vertical four-stop gradient with an optional one-pixel border,
 * and clips the control to a region built from a GraphicsPath. Each color and flag setter stores
 * its value and calls Invalidate, so the next background paint reads the new value. The shared
 * path field is rebuilt into the Region in the constructor, on every resize, and when the corner
 * radius changes while DrawCorners is set. Whether the region gets rounded arcs or straight edges
 * depends on DrawCorners at the moment it is rebuilt.
 */
using System;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Renridor.CardioGX.UI.Controls
{
    using System.Drawing;
    public class GradientPanel : Panel
    {
        private Color colorTop;
        private Color colorMiddleUpper;
        private Color colorMiddleLower;
        private Color colorBottom;
        private Color borderColor;
        private bool drawBorder;
        private bool drawCorners;
        /// <summary>
        /// Reused across paints; its colors and positions are reassigned on every background paint.
        /// </summary>
        private ColorBlend blendBackGround = new ColorBlend();
        /// <summary>
        /// Lower bound that RoundedCornerRadius clamps to.
        /// </summary>
        private int minRoundedCornerRadius = 3;
        private int roundedCornerRadius = 8;
        /// <summary>
        /// Reset and refilled by UpdateRegion, then turned into the control's Region.
        /// </summary>
        private GraphicsPath path = new GraphicsPath();

        private static Color gradientColorTop = Color.FromArgb(112, 112, 112);
        private static Color gradientColorMiddleUpper = Color.FromArgb(179, 179, 179);
        private static Color gradientColorMiddleLower = Color.FromArgb(158, 158, 158);
        private static Color gradientColorBottom = Color.FromArgb(202, 202, 202);

        public GradientPanel()
        {
            // AllPaintingInWmPaint sends background painting through OnPaintBackground during
            // WM_PAINT. ResizeRedraw repaints the whole surface on a size change, so the gradient
            // stretches to the new height.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            UpdateRegion();
        }
        public Color ColorTop
        {
            get { return colorTop; }
            set { colorTop = value; Invalidate();}
        }

        public Color ColorMiddleUpper
        {
            get { return colorMiddleUpper; }
            set { colorMiddleUpper = value; Invalidate(); }
        }

        public Color ColorMiddleLower
        {
            get { return colorMiddleLower; }
            set { colorMiddleLower = value; Invalidate(); }
        }

        public Color ColorBottom
        {
            get { return colorBottom; }
            set { colorBottom = value; Invalidate(); }
        }
        public Color BorderColor
        {
            get { return borderColor; }
            set { borderColor = value; Invalidate(); }
        }
        public bool DrawBorder
        {
            get { return drawBorder; }
            set { drawBorder = value; Invalidate(); }
        }
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            if (this.ClientRectangle != Rectangle.Empty)
            {
                // LinearGradientBrush throws on a rectangle with zero width or height, so painting
                // is skipped for a collapsed control.
                if (this.ClientRectangle.Width > 0 && this.ClientRectangle.Height > 0)
                {
                    // The brush's two end colors are replaced by the InterpolationColors blend set
                    // below.
                    using (LinearGradientBrush linearBrush = new LinearGradientBrush(this.ClientRectangle, this.ColorTop, this.ColorBottom, LinearGradientMode.Vertical))
                    {
                        blendBackGround.Colors = new Color[]{this.ColorTop, this.ColorMiddleUpper, this.ColorMiddleLower, this.ColorBottom};
                        // The middle stops sit two percent apart, so the color shifts sharply at
                        // mid-height. For a 100-pixel-high panel, ColorMiddleUpper falls near y=49
                        // and ColorMiddleLower near y=51.
                        blendBackGround.Positions = new float[]{0.0f, 0.49f, 0.51f, 1.0f};
                        linearBrush.InterpolationColors = blendBackGround;
                        pevent.Graphics.FillRectangle(linearBrush, this.ClientRectangle);

                        if (DrawBorder)
                        {
                            // The rectangular border is drawn only when DrawCorners is off.
                            if (!DrawCorners)
                            {
                                using (Pen borderPen = new Pen(this.borderColor))
                                {
                                    // Width-1 and Height-1 keep the right and bottom strokes
                                    // inside the client area.
                                    pevent.Graphics.DrawRectangle(borderPen, this.ClientRectangle.X, this.ClientRectangle.Y, this.ClientRectangle.Width - 1, this.ClientRectangle.Height - 1);
                                }
                            }
                        }
                    }
                }
            }
        }
        public bool DrawCorners
        {
            get { return drawCorners; }
            set { drawCorners = value; Invalidate(); }
        }
        public int RoundedCornerRadius
        {
            get { return roundedCornerRadius; }
            set 
            { 
                // Values at or below 3 become 3; setting 1 gives 3, while 10 stays 10.
                roundedCornerRadius = value > minRoundedCornerRadius ? value : minRoundedCornerRadius;
                // The region is rebuilt only while rounded corners are on.
                if(DrawCorners) UpdateRegion(); 
            }
        }
        private void UpdateRegion()
        {
            path.Reset();
            if (DrawCorners)
            {
                path.StartFigure();
                // Each corner arc spans a 2*radius square box. With radius 8 on a 100x50 client,
                // the top-left box is (0,0,16,16), sweeping from 180 to 270 degrees, and the
                // top-right box starts at x=100-16-1=83.
                path.AddArc(this.ClientRectangle.X, this.ClientRectangle.Y, 2 * roundedCornerRadius, 2 * roundedCornerRadius, 180.0f, 90.0f);
                path.AddLine(this.ClientRectangle.X + roundedCornerRadius, this.ClientRectangle.Y, this.ClientRectangle.Width - roundedCornerRadius, this.ClientRectangle.Y);
                path.AddArc(this.ClientRectangle.Width - 2 * roundedCornerRadius - 1, this.ClientRectangle.Y, 2 * roundedCornerRadius, 2 * roundedCornerRadius, 270.0f, 90.0f);
                path.AddLine(this.ClientRectangle.Width, this.ClientRectangle.Y + roundedCornerRadius, this.ClientRectangle.Width, this.ClientRectangle.Height - roundedCornerRadius);
                path.AddArc(this.ClientRectangle.Width - 2 * roundedCornerRadius - 1, this.ClientRectangle.Height - 2 * roundedCornerRadius - 1, 2 * roundedCornerRadius, 2 * roundedCornerRadius, 0.0f, 90.0f);
                path.AddLine(this.ClientRectangle.Width - roundedCornerRadius, this.ClientRectangle.Height, this.ClientRectangle.X - roundedCornerRadius, this.ClientRectangle.Height);
                path.AddArc(this.ClientRectangle.X, this.ClientRectangle.Height - 2 * roundedCornerRadius - 1, 2 * roundedCornerRadius, 2 * roundedCornerRadius, 90.0f, 90.0f);
                path.CloseFigure();
            }
            else
            {
                // The three lines plus CloseFigure trace the full client rectangle.
                path.StartFigure();
                path.AddLine(this.ClientRectangle.X, this.ClientRectangle.Y, this.ClientRectangle.Width, this.ClientRectangle.Y);
                path.AddLine(this.ClientRectangle.Width, this.ClientRectangle.Y, this.ClientRectangle.Width, this.ClientRectangle.Height);
                path.AddLine(this.ClientRectangle.Width, this.ClientRectangle.Height, this.ClientRectangle.X, this.ClientRectangle.Height);
                path.CloseFigure();
            }
            // Setting Region clips both painting and mouse hit-testing to the path.
            this.Region = new Region(path);
        }

        protected override void OnResize(EventArgs e)
        {
            // The region is rebuilt before base.OnResize, so it already matches the new size when
            // Resize handlers run.
            this.UpdateRegion();
            base.OnResize(e);
        }
    }
}
