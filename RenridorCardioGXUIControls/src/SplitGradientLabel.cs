/*
 * Label that paints its background as a vertical four-colour gradient with a sharp change at its
 * middle, optionally outlined, and clips itself to a rectangular or rounded-corner region. Each
 * appearance property stores its value and invalidates, so OnPaintBackground always redraws from
 * the current fields. The clipping shape lives in one shared GraphicsPath that UpdateRegion
 * rebuilds at construction, on resize and when the corner radius changes in rounded mode.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Renridor.CardioGX.UI.Controls
{
    [Localizable(true)]
    internal class SplitGradientLabel : System.Windows.Forms.Label
    {
        public SplitGradientLabel()
        {
            // User painting with double buffering avoids flicker, and ResizeRedraw repaints the
            // whole gradient on resize so it stretches to the new height instead of only filling
            // newly exposed strips.
            this.SetStyle(ControlStyles.UserPaint |
                   ControlStyles.ResizeRedraw |
                   ControlStyles.AllPaintingInWmPaint |
                   ControlStyles.OptimizedDoubleBuffer, true);
            // Runs while drawCorners is still false, so a new label starts with a rectangular
            // region.
            UpdateRegion();
        }

        public Color ColorTop
        {
            get
            {
                return colorTop;
            }

            set
            {
                colorTop = value;
                this.Invalidate();
            }
        }

        public Color ColorMiddleUpper
        {
            get
            {
                return colorMiddleUpper;
            }

            set
            {
                colorMiddleUpper = value;
                this.Invalidate();
            }
        }

        public Color ColorMiddleLower
        {
            get
            {
                return colorMiddleLower;
            }

            set
            {
                colorMiddleLower = value;
                this.Invalidate();
            }
        }

        public Color ColorBottom
        {
            get
            {
                return colorBottom;
            }

            set
            {
                colorBottom = value;
                this.Invalidate();
            }
        }


        public Color BorderColor
        {
            get
            {
                return borderColor;
            }

            set
            {
                borderColor = value;
                this.Invalidate();
            }
        }

        public bool DrawBorder
        {
            get
            {
                return drawBorder;
            }

            set
            {
                drawBorder = value;
                this.Invalidate();
            }
        }


        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            // Skips painting for a zero-width or zero-height client area, since
            // LinearGradientBrush rejects such a rectangle.
            if (this.ClientRectangle != Rectangle.Empty && this.ClientRectangle.Width > 0 && this.ClientRectangle.Height > 0)
            {
                using (LinearGradientBrush backBrush = new LinearGradientBrush(this.ClientRectangle,
                                        ColorTop, ColorBottom, LinearGradientMode.Vertical))
                {
                    // The stops put ColorTop at the top edge, the middle colours just either side
                    // of the centre and ColorBottom at the bottom; for a height of 100 the colour
                    // jumps from ColorMiddleUpper to ColorMiddleLower over rows 49 to 51, giving
                    // the split look. These replace the two colours given to the brush
                    // constructor.
                    blendBackGround.Colors = new Color[] { ColorTop, ColorMiddleUpper, ColorMiddleLower, ColorBottom };
                    blendBackGround.Positions = new float[] { 0f, .49f, .51f, 1f };
                    backBrush.InterpolationColors = blendBackGround;

                    pevent.Graphics.FillRectangle(backBrush, this.ClientRectangle);


                    // The straight border is left out in rounded mode, where the clipped corners
                    // would cut a rectangular outline.
                    if (DrawBorder && !DrawCorners)
                    {
                        using (Pen borderPen = new Pen(borderColor))
                        {
                            // Width and height are reduced by one because DrawRectangle covers one
                            // pixel more than the given size, which would push the right and
                            // bottom edges outside the client area.
                            pevent.Graphics.DrawRectangle(borderPen, this.ClientRectangle.X, this.ClientRectangle.Y,
                                                                     this.ClientRectangle.Width-1,this.ClientRectangle.Height-1);

                        }
                    }
                }
            }
        }

        public bool DrawCorners
        {
            get
            {
                return drawCorners;
            }


            // Only invalidates; the region itself is rebuilt on the next resize or
            // RoundedCornerRadius change.
            set
            {
                drawCorners = value;
                this.Invalidate();
            }
        }



        public int RoundedCornerRadius
        {
            get
            {
                return roundedCornerRadius;
            }

            set
            {
                // Clamps to the minimum: setting 5 stores 8, setting 12 stores 12. The rectangular
                // region does not depend on the radius, so it is rebuilt only in rounded mode.
                roundedCornerRadius = (value > minRoundedCornerRadius) ? value : minRoundedCornerRadius;
                if (DrawCorners)
                    UpdateRegion();
            }
        }

        private void UpdateRegion()
        {
            // The same path is reused for every rebuild, so the previous outline is cleared first.
            path.Reset();

            if (DrawCorners)
            {
                // Traces clockwise from the top-left: each corner is a 90-degree arc in a square
                // of side 2 * radius (16 pixels at the default 8), joined by straight edges.
                path.StartFigure();
                path.AddArc(this.ClientRectangle.X, this.ClientRectangle.Y, 2 * roundedCornerRadius, 2 * roundedCornerRadius, 180, 90);
                path.AddLine(this.ClientRectangle.X + roundedCornerRadius, this.ClientRectangle.Y, this.ClientRectangle.Width - roundedCornerRadius, this.ClientRectangle.Y);
                path.AddArc(this.ClientRectangle.Width - 2 * roundedCornerRadius - 1, this.ClientRectangle.Y, 2 * roundedCornerRadius, 2 * roundedCornerRadius, 270, 90);
                path.AddLine(this.ClientRectangle.Width, this.ClientRectangle.Y + roundedCornerRadius, this.ClientRectangle.Width, this.ClientRectangle.Height - roundedCornerRadius);
                path.AddArc(this.ClientRectangle.Width - 2 * roundedCornerRadius - 1, this.ClientRectangle.Height - 2 * roundedCornerRadius - 1, 2 * roundedCornerRadius, 2 * roundedCornerRadius, 0, 90);
                path.AddLine(this.ClientRectangle.Width - roundedCornerRadius, this.ClientRectangle.Height, this.ClientRectangle.X - roundedCornerRadius, this.ClientRectangle.Height);
                path.AddArc(this.ClientRectangle.X, this.ClientRectangle.Height - 2 * roundedCornerRadius - 1, 2 * roundedCornerRadius, 2 * roundedCornerRadius, 90, 90);
                path.CloseFigure();
            }
            else
            {
                // Three edges are added and CloseFigure draws the fourth back to the top-left
                // corner.
                path.StartFigure();
                path.AddLine(this.ClientRectangle.X, this.ClientRectangle.Y, this.ClientRectangle.Width, this.ClientRectangle.Y);
                path.AddLine(this.ClientRectangle.Width, this.ClientRectangle.Y, this.ClientRectangle.Width, this.ClientRectangle.Height);
                path.AddLine(this.ClientRectangle.Width, this.ClientRectangle.Height, this.ClientRectangle.X, this.ClientRectangle.Height);
                path.CloseFigure();
            }
            // The region clips painting and mouse hits to the path.
            this.Region = new Region(path);
        }

        protected override void OnResize(EventArgs e)
        {
            // Rebuilds the region before the base handler runs, because the path uses absolute
            // client coordinates and would otherwise keep the old size.
            UpdateRegion();
            base.OnResize(e);
        }

        private Color colorTop = Color.FromArgb(112, 112, 112);
        private Color colorMiddleUpper = Color.FromArgb(179, 179, 179);
        private Color colorMiddleLower = Color.FromArgb(158, 158, 158);
        private Color colorBottom = Color.FromArgb(202, 202, 202);
        private Color borderColor;
        private ColorBlend blendBackGround = new ColorBlend();
        private bool drawBorder;
        private bool drawCorners;
        private int minRoundedCornerRadius = 8;
        private int roundedCornerRadius = 8;
        private GraphicsPath path = new GraphicsPath();

    }
}
