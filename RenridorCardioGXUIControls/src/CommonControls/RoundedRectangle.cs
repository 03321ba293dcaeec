using System.Drawing.Drawing2D;
using System.Drawing;

namespace Renridor.CardioGX.UI.Controls.CommonControls
{
    /// <summary>
    /// Static helpers only; the caller owns each returned GraphicsPath and should dispose it.
    /// </summary>
    public abstract class RoundedRectangle
    {
        /// <summary>
        /// Bit flags: combine them with | to round several corners; All is 15.
        /// </summary>
        public enum RectangleCorners
        {
            None = 0,
            TopLeft = 1,
            TopRight = 2,
            BottomLeft = 4,
            BottomRight = 8,
            All = 1 | 2 | 4 | 8
        }

        /// <summary>
        /// Creates a rounded rectangle.
        /// </summary>
        /// <returns>The GraphicsPath object of the new rounded rectangle</returns>
        public static GraphicsPath Create(int x, int y, int width, int height, int radius, RectangleCorners corners)
        {
            // Example: x=0, y=0, width=100, height=50, radius=10 gives xw=100, yh=50, xwr=90,
            // yhr=40, r2=20, xwr2=80, yhr2=30. The outline only keeps its shape while radius is at
            // most half of width and of height.
            int xw = x + width;
            int yh = y + height;
            int xwr = xw - radius;
            int yhr = yh - radius;
            int xr = x + radius;
            int yr = y + radius;
            int r2 = radius * 2;
            int xwr2 = xw - r2;
            int yhr2 = yh - r2;

            GraphicsPath p = new GraphicsPath();

            // The outline is traced clockwise from the top-left corner. Each corner is either an
            // arc or two lines through the square corner point, so the edges always join the same
            // points.
            p.StartFigure();

            //Top Left Corner            
            if ((RectangleCorners.TopLeft & corners) == RectangleCorners.TopLeft)
            {
                // The arc sits in an r2-by-r2 square; angles run clockwise from the positive x
                // axis, so 180 to 270 goes from the left edge to the top edge.
                p.AddArc(x, y, r2, r2, 180, 90);
            }
            else
            {
                p.AddLine(x, yr, x, y);
                p.AddLine(x, y, xr, y);
            }

            //Top Edge            
            p.AddLine(xr, y, xwr, y);

            //Top Right Corner            
            if ((RectangleCorners.TopRight & corners) == RectangleCorners.TopRight)
            {
                p.AddArc(xwr2, y, r2, r2, 270, 90);
            }
            else
            {
                p.AddLine(xwr, y, xw, y);
                p.AddLine(xw, y, xw, yr);
            }

            //Right Edge            
            p.AddLine(xw, yr, xw, yhr);

            //Bottom Right Corner            
            if ((RectangleCorners.BottomRight & corners) == RectangleCorners.BottomRight)
            {
                p.AddArc(xwr2, yhr2, r2, r2, 0, 90);
            }
            else
            {
                p.AddLine(xw, yhr, xw, yh);
                p.AddLine(xw, yh, xwr, yh);
            }

            //Bottom Edge            
            p.AddLine(xwr, yh, xr, yh);

            //Bottom Left Corner            
            if ((RectangleCorners.BottomLeft & corners) == RectangleCorners.BottomLeft)
            {
                p.AddArc(x, yhr2, r2, r2, 90, 90);
            }
            else
            {
                p.AddLine(xr, yh, x, yh);
                p.AddLine(x, yh, x, yhr);
            }

            //Left Edge            
            p.AddLine(x, yhr, x, yr);

            // Joins the end of the left edge back to the starting point.
            p.CloseFigure();

            return p;
        }
        
        /// <summary>
        /// Creates a rounded rectangle.
        /// </summary>
        /// <returns>The GraphicsPath object of the new rounded rectangle</returns>
        public static GraphicsPath Create(Rectangle rect, int radius, RectangleCorners corners)
        {
            return RoundedRectangle.Create(rect.X, rect.Y, rect.Width, rect.Height, radius, corners);
        }
        
        /// <summary>
        /// Creates a rounded with all of the rounded corners.
        /// </summary>
        /// <returns>The GraphicsPath object of the new rounded rectangle</returns>
        public static GraphicsPath Create(int x, int y, int width, int height, int radius)
        {
            return RoundedRectangle.Create(x, y, width, height, radius, RectangleCorners.All);
        }
        
        /// <summary>
        /// Creates a rounded with all of the rounded corners.
        /// </summary>
        /// <returns>The GraphicsPath object of the new rounded rectangle</returns>
        public static GraphicsPath Create(Rectangle rect, int radius)
        {
            return RoundedRectangle.Create(rect.X, rect.Y, rect.Width, rect.Height, radius);
        }
        
        /// <summary>
        /// Creates a rounded with all of the rounded corners with a default radius of 5px.
        /// </summary>
        /// <returns>The GraphicsPath object of the new rounded rectangle</returns>
        public static GraphicsPath Create(int x, int y, int width, int height)
        {
            return RoundedRectangle.Create(x, y, width, height, 5);
        }
        
        /// <summary>
        /// Creates a rounded with all of the rounded corners with a default radius of 5px.
        /// </summary>
        /// <returns>The GraphicsPath object of the new rounded rectangle</returns>
        public static GraphicsPath Create(Rectangle rect)
        {
            return RoundedRectangle.Create(rect.X, rect.Y, rect.Width, rect.Height);
        }
    }
}
