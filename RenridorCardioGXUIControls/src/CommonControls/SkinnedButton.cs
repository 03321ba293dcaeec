using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Renridor.CardioGX.UI.Controls.CommonControls
{
    public enum SkinnedStyle
    {
        Grey
    }

    /// <summary>
    /// A button drawn by SkinnedButtonRenderer in the grey skin, following its push state.
    /// </summary>
    public class SkinnedButton : Button
    {
        protected PushButtonState _state = PushButtonState.Normal;

        public SkinnedButton()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer, true);
            UseDefaultForeColor = true;
        }

        public SkinnedButton(IContainer container)
            : this()
        {
            if (container == null)
                throw new ArgumentNullException("container");
            container.Add(this);
        }

        /// <summary>
        /// When set, the text is drawn in the skin's own colour instead of ForeColor.
        /// </summary>
        [DefaultValue(true)]
        public bool UseDefaultForeColor { get; set; }

        protected override void OnMouseEnter(EventArgs e) { SetState(PushButtonState.Hot); base.OnMouseEnter(e); }
        protected override void OnMouseLeave(EventArgs e) { SetState(Focused ? PushButtonState.Default : PushButtonState.Normal); base.OnMouseLeave(e); }
        protected override void OnMouseDown(MouseEventArgs e) { SetState(PushButtonState.Pressed); base.OnMouseDown(e); }
        protected override void OnMouseUp(MouseEventArgs e) { SetState(ClientRectangle.Contains(e.Location) ? PushButtonState.Hot : PushButtonState.Normal); base.OnMouseUp(e); }
        protected override void OnEnabledChanged(EventArgs e) { SetState(Enabled ? PushButtonState.Normal : PushButtonState.Disabled); base.OnEnabledChanged(e); }

        private void SetState(PushButtonState state)
        {
            _state = state;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            OnPaintBackground(pevent);
            SkinnedButtonRenderer.DrawButton(this, pevent.Graphics, new Rectangle(0, 0, Width, Height), Text, Font, Image,
                Enabled ? _state : PushButtonState.Disabled, SkinnedStyle.Grey, Focused && ShowFocusCues);
        }
    }

    /// <summary>
    /// Draws buttons of the grey skin: a rounded grey gradient, lighter when hot, darker when
    /// pressed, faded when disabled.
    /// </summary>
    public static class SkinnedButtonRenderer
    {
        internal static Color[] Shades(SkinnedStyle style, int state)
        {
            switch (state)
            {
                case 2: return new[] { Color.FromArgb(150, 150, 150), Color.FromArgb(110, 110, 110) };
                case 3: return new[] { Color.FromArgb(90, 90, 90), Color.FromArgb(130, 130, 130) };
                case 4: return new[] { Color.FromArgb(200, 200, 200), Color.FromArgb(180, 180, 180) };
                default: return new[] { Color.FromArgb(130, 130, 130), Color.FromArgb(85, 85, 85) };
            }
        }

        public static void DrawButton(Control control, Graphics graphics, Rectangle bounds, string text, Font font, Image image,
            PushButtonState state, SkinnedStyle style, bool focused)
        {
            if (bounds.Width < 2 || bounds.Height < 2)
                return;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            Rectangle frame = new Rectangle(bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
            Color[] shades = Shades(style, (int)state);
            using (GraphicsPath path = RoundedRectangle.Create(frame, Math.Min(5, frame.Height / 3)))
            using (var brush = new LinearGradientBrush(frame, shades[0], shades[1], LinearGradientMode.Vertical))
            using (var pen = new Pen(Color.FromArgb(60, 60, 60)))
            {
                graphics.FillPath(brush, path);
                graphics.DrawPath(pen, path);
            }

            Rectangle content = frame;
            if (image != null)
            {
                graphics.DrawImage(image, frame.X + 4, frame.Y + (frame.Height - image.Height) / 2, image.Width, image.Height);
                content = new Rectangle(frame.X + image.Width + 4, frame.Y, frame.Width - image.Width - 4, frame.Height);
            }
            var button = control as SkinnedButton;
            Color textColor = state == PushButtonState.Disabled ? Color.FromArgb(150, 150, 150)
                : (button == null || button.UseDefaultForeColor) ? Color.White : control.ForeColor;
            TextRenderer.DrawText(graphics, text, font, content, textColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            if (focused)
                ControlPaint.DrawFocusRectangle(graphics, Rectangle.Inflate(frame, -3, -3));
        }
    }

    /// <summary>
    /// Draws combo boxes of the grey skin: a light text box and a grey drop-down button with an
    /// arrow.
    /// </summary>
    public static class SkinnedComboBoxRenderer
    {
        public static Size GetRightImageSize(SkinnedStyle style)
        {
            return new Size(20, 20);
        }

        public static void DrawTextBox(Graphics graphics, Rectangle bounds, string text, Font font, ComboBoxState state, SkinnedStyle style)
        {
            Color back = state == ComboBoxState.Disabled ? Color.FromArgb(92, 92, 92) : Color.FromArgb(233, 233, 233);
            using (var brush = new SolidBrush(back))
                graphics.FillRectangle(brush, bounds);
            using (var pen = new Pen(state == ComboBoxState.Hot ? Color.White : Color.FromArgb(60, 60, 60)))
                graphics.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
            TextRenderer.DrawText(graphics, text, font, Rectangle.Inflate(bounds, -3, 0),
                state == ComboBoxState.Disabled ? Color.FromArgb(130, 130, 130) : Color.Black,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }

        public static void DrawDropDownButton(Graphics graphics, Rectangle bounds, ComboBoxState state, SkinnedStyle style)
        {
            Color[] shades = SkinnedButtonRenderer.Shades(style, (int)state);
            using (var brush = new LinearGradientBrush(bounds, shades[0], shades[1], LinearGradientMode.Vertical))
                graphics.FillRectangle(brush, bounds);
            int cx = bounds.X + bounds.Width / 2, cy = bounds.Y + bounds.Height / 2;
            graphics.FillPolygon(Brushes.White, new[] { new Point(cx - 4, cy - 2), new Point(cx + 4, cy - 2), new Point(cx, cy + 3) });
        }
    }
}
