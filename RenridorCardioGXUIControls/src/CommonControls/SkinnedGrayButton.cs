/*
 * A button drawn entirely by its own OnPaint in the Grey skinned style. Initialize enables user
 * painting, double buffering and a transparent back color, and each paint clears the background,
 * then passes the text, font, image and current state to SkinnedButtonRenderer. Both constructors
 * run InitializeComponent before Initialize. The container overload first adds the button to the
 * given container.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Renridor.CardioGX.UI.Controls.CommonControls
{
    public class SkinnedGrayButton : SkinnedButton
    {
        private IContainer components;

        public SkinnedGrayButton()
        {
            this.InitializeComponent();
            this.Initialize();
        }

        public SkinnedGrayButton(IContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            container.Add(this);
            this.InitializeComponent();
            this.Initialize();
        }

        private void Initialize()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor |
                ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer |
                ControlStyles.OptimizedDoubleBuffer, true);

            this.BackColor = Color.Transparent;
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            // While disabled, the stored state is overwritten with Disabled so the renderer draws
            // the disabled look.
            if (!this.Enabled)
            {
                _state = PushButtonState.Disabled;
            }

            // With a transparent back color, this paints the parent's background behind the button
            // before the skin is drawn over it.
            this.OnPaintBackground(pevent);

            SkinnedButtonRenderer.DrawButton(
                this,
                pevent.Graphics,
                new Rectangle(0, 0, this.Bounds.Width, this.Bounds.Height),
                this.Text,
                this.Font,
                this.Image,
                _state,
                SkinnedStyle.Grey,
                false);
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
            {
                components.Dispose();
            }

            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.components = new Container();
        }
    }
}
