/*
 * Panel that paints its background as a two-colour linear gradient from ColorTop to ColorBottom
 * along GradientMode, with an optional square border. It clips its window to a GraphicsPath region
 * that is either a rounded or a plain rectangle. Each appearance setter calls Invalidate, so
 * OnPaintBackground redraws with the new value. The region is rebuilt by UpdateRegion, which is
 * called from the constructor, from OnResize, and from RoundedCornerRadius when DrawCorners is on.
 * All of these reuse the one path field.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Renridor.CardioGX.UI.Controls
{
    public class SimpleGradientPanel : Panel
    {
        private static Color gradientColorTop = Color.FromArgb(0x70, 0x70, 0x70);
        private static Color gradientColorBottom = Color.FromArgb(0xCA, 0xCA, 0xCA);

        private Color colorTop;
        private Color colorBottom;
        private Color borderColor;
        private bool drawBorder;
        private bool drawCorners;
        private int borderWidth = 1;
        private LinearGradientMode gradientMode = LinearGradientMode.Vertical;
        private ColorBlend blendBackGround = new ColorBlend();
        private int minRoundedCornerRadius = 3;
        private int roundedCornerRadius = 8;
        private GraphicsPath path = new GraphicsPath();

        public SimpleGradientPanel()
        {
            // UserPaint with AllPaintingInWmPaint sends background painting through
            // OnPaintBackground inside WM_PAINT, ResizeRedraw repaints the whole gradient on any
            // size change, and OptimizedDoubleBuffer avoids flicker.
            SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.ResizeRedraw |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer,
                true);
            // DrawCorners is still false here, so this builds a plain rectangular region for the
            // initial client size.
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
                Invalidate();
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
                Invalidate();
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
                Invalidate();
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
                Invalidate();
            }
        }
        public int BorderWidth
        {
            get
            {
                return borderWidth;
            }
            set
            {
                borderWidth = value;
                Invalidate();
            }
        }
        public LinearGradientMode GradientMode
        {
            get
            {
                return gradientMode;
            }
            set
            {
                gradientMode = value;
                Invalidate();
            }
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            // LinearGradientBrush rejects a rectangle with zero width or height, so painting is
            // skipped for a collapsed panel.
            if (ClientRectangle != Rectangle.Empty && ClientRectangle.Width > 0 && ClientRectangle.Height > 0)
            {
                using (LinearGradientBrush brush = new LinearGradientBrush(ClientRectangle, ColorTop, ColorBottom, GradientMode))
                {
                    // The two-stop blend at positions 0 and 1 yields the same ramp as the brush's
                    // own start and end colours; the blend object is reused on every paint.
                    blendBackGround.Colors = new[] { ColorTop, ColorBottom };
                    blendBackGround.Positions = new[] { 0f, 1f };
                    brush.InterpolationColors = blendBackGround;
                    pevent.Graphics.FillRectangle(brush, ClientRectangle);

                    // With rounded corners enabled, no border is drawn.
                    if (DrawBorder && !DrawCorners)
                    {
                        using (Pen p = new Pen(borderColor))
                        {
                            p.Width = BorderWidth;
                            // Width and height are reduced by one because DrawRectangle covers
                            // width plus one pixels, e.g. a 100x50 client rectangle is outlined
                            // from 0 to 99 and 0 to 49.
                            pevent.Graphics.DrawRectangle(p, ClientRectangle.X, ClientRectangle.Y, ClientRectangle.Width - 1, ClientRectangle.Height - 1);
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
            set
            {
                drawCorners = value;
                Invalidate();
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
                // Values at or below 3 are raised to 3, e.g. 0 becomes 3, while 10 stays 10.
                roundedCornerRadius = value > minRoundedCornerRadius ? value : minRoundedCornerRadius;
                // When corners are off, the new radius is only used at the next UpdateRegion that
                // runs with corners on.
                if (DrawCorners)
                {
                    UpdateRegion();
                }
            }
        }

        private void UpdateRegion()
        {
            // Reset clears the previous figure so shapes do not accumulate across resizes.
            path.Reset();
            if (DrawCorners)
            {

                path.StartFigure();
                // Each corner arc sits in a 2r-by-2r box, and the corners are traced clockwise
                // from the top-left at 180 degrees. For example, with r=8 and width 100, the
                // top-right box starts at x=83.
                path.AddArc(ClientRectangle.X, ClientRectangle.Y, 2 * roundedCornerRadius, 2 * roundedCornerRadius, 180, 90);
                path.AddLine(ClientRectangle.X + roundedCornerRadius, ClientRectangle.Y, ClientRectangle.Width - roundedCornerRadius, ClientRectangle.Y);
                path.AddArc(ClientRectangle.Width - 2 * roundedCornerRadius - 1, ClientRectangle.Y, 2 * roundedCornerRadius, 2 * roundedCornerRadius, 270, 90);
                path.AddLine(ClientRectangle.Width, ClientRectangle.Y + roundedCornerRadius, ClientRectangle.Width, ClientRectangle.Height - roundedCornerRadius);
                path.AddArc(ClientRectangle.Width - 2 * roundedCornerRadius - 1, ClientRectangle.Height - 2 * roundedCornerRadius - 1, 2 * roundedCornerRadius, 2 * roundedCornerRadius, 0, 90);
                path.AddLine(ClientRectangle.Width - roundedCornerRadius, ClientRectangle.Height, ClientRectangle.X + roundedCornerRadius, ClientRectangle.Height);
                path.AddArc(ClientRectangle.X, ClientRectangle.Height - 2 * roundedCornerRadius - 1, 2 * roundedCornerRadius, 2 * roundedCornerRadius, 90, 90);
                path.CloseFigure();

            }
            else
            {
                // Width and Height serve as the far edges because a control's ClientRectangle
                // starts at 0,0.
                path.StartFigure();
                path.AddLine(ClientRectangle.X, ClientRectangle.Y, ClientRectangle.Width, ClientRectangle.Y);
                path.AddLine(ClientRectangle.Width, ClientRectangle.Y, ClientRectangle.Width, ClientRectangle.Height);
                path.AddLine(ClientRectangle.Width, ClientRectangle.Height, ClientRectangle.X, ClientRectangle.Height);
                path.CloseFigure();
            }
            // Assigning Region clips both drawing and mouse hit-testing to the path.
            Region = new Region(path);
        }

        protected override void OnResize(EventArgs e)
        {
            // The region is rebuilt before base.OnResize, so Resize handlers already see the new
            // shape.
            UpdateRegion();
            base.OnResize(e);
        }

    }
}
