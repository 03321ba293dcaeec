/*
 * Wraps GrayButtonWithImage so that one Enabled flag swaps the border images, and optionally the
 * button image, between a disabled set and the set last assigned through this type. Each hidden
 * Image* setter stores its value in a private field as well as passing it to the base. Disabling
 * then overwrites the base properties with ImageDisabledLeft, ImageDisabledCenter and
 * ImageDisabledRight, and enabling copies the stored fields back. Setting Enabled to false leaves
 * the real base Enabled untouched; BaseEnabled reads and writes that value directly.
 */
using System.Windows.Forms;
using System.Drawing;
using Renridor.CardioGX.UI.Controls.CommonControls;
using System.ComponentModel;

namespace Renridor.CardioGX.UI.Controls.CommonControls
{
    /// <summary>
    /// Represents disablebutton enhanced with support for
    /// Enable and Disable properties to change
    /// buttons border images aswell as disabling the button,
    /// thus reducing boilerplate code in applications
    /// using this control.
    /// </summary>
    public class DisableEnhancedButton : GrayButtonWithImage
    {

        /// <summary>
        /// Optional pair of button images; ButtonImage is swapped between them only when both are
        /// non-null.
        /// </summary>
        private System.Drawing.Image _disabled;
        private System.Drawing.Image _enabled;

        /// <summary>
        /// Cached enabled-state images, filled only by the hidden Image* setters below; until those
        /// run they are null, and Enabled = true copies nulls into the base.
        /// </summary>
        private System.Drawing.Image _leftEnabled;
        private System.Drawing.Image _rightEnabled;
        private System.Drawing.Image _centerEnabled;

        private System.Drawing.Image _leftFocused;
        private System.Drawing.Image _rightFocused;
        private System.Drawing.Image _centerFocused;

        private System.Drawing.Image _leftPressed;
        private System.Drawing.Image _rightPressed;
        private System.Drawing.Image _centerPressed;

        /// <summary>
        /// Value reported by Enabled. It can differ from base.Enabled, because disabling only swaps
        /// images.
        /// </summary>
        private bool _buttonEnabled;

        /// <summary>
        /// Constructs DisableEnhancedButton
        /// </summary>
        public DisableEnhancedButton(System.Drawing.Image disabled, System.Drawing.Image enabled)
        {
            _disabled = disabled;
            _enabled = enabled;

            InitializeComponent();
            // Starts in step with the base control's own Enabled value.
            _buttonEnabled = base.Enabled;
        }

        public DisableEnhancedButton()
        {
            _disabled = null;
            _enabled = null;

            InitializeComponent();
            _buttonEnabled = base.Enabled;
        }

        /// <summary>
        /// Image to use when button is disabled
        /// </summary>
        public System.Drawing.Image ImageDisabled
        {
            set { _disabled = value; }
            get { return _disabled; }
        }

        /// <summary>
        /// Image to use when button is enabled
        /// </summary>
        public System.Drawing.Image ImageEnabled
        {
            set { _enabled = value; }
            get { return _enabled; }
        }

        /// <summary>
        /// Real Buttons Enabled property
        /// Can be used, if needed for some
        /// reason
        /// </summary>
        public bool BaseEnabled
        {
            set { base.Enabled = value; }
            get { return base.Enabled; }
        }

        /// <summary>
        /// Changes both border and button images
        /// if changed
        /// </summary>
        public new bool Enabled
        {

            set
            {
                // Disabling points all nine base state images (normal, pressed and mouse-over,
                // each for left, center and right) at the three disabled images, so hover and
                // press show no visual change. base.Enabled is not changed here, so the underlying
                // control stays enabled.
                if (!value)
                {
                    base.ImageNormalLeft = this.ImageDisabledLeft;
                    base.ImageNormalCenter = this.ImageDisabledCenter;
                    base.ImageNormalRight = this.ImageDisabledRight;

                    base.ImagePressedLeft = this.ImageDisabledLeft;
                    base.ImagePressedCenter = this.ImageDisabledCenter;
                    base.ImagePressedRight = this.ImageDisabledRight;

                    base.ImageMouseOverLeft = this.ImageDisabledLeft;
                    base.ImageMouseOverCenter = this.ImageDisabledCenter;
                    base.ImageMouseOverRight = this.ImageDisabledRight;

                }
                if (value)
                {
                    // Restores the images saved by the hidden setters, undoing what a previous
                    // disable wrote into the base properties.
                    base.ImageNormalLeft = this._leftEnabled;
                    base.ImageNormalCenter = this._centerEnabled;
                    base.ImageNormalRight = this._rightEnabled;

                    base.ImagePressedLeft = this._leftPressed;
                    base.ImagePressedCenter = this._centerPressed;
                    base.ImagePressedRight = this._rightPressed;

                    base.ImageMouseOverLeft = this._leftFocused;
                    base.ImageMouseOverCenter = this._centerFocused;
                    base.ImageMouseOverRight = this._rightFocused;

                    // The base control is only ever switched on here; enabling never turns it off
                    // and disabling never touches it.
                    if (!base.Enabled)
                    {
                        base.Enabled = value;
                    }
                }

                // With the parameterless constructor and neither ImageEnabled nor ImageDisabled
                // set, ButtonImage is left as it was.
                if (_enabled != null && _disabled != null)
                {
                    this.ButtonImage = value ? _enabled : _disabled;
                }

                _buttonEnabled = value;
            }

            get { return _buttonEnabled; }
        }

        /// <summary>
        /// Hidden with new, so only assignments made through a DisableEnhancedButton reference are
        /// cached. An assignment through a GrayButtonWithImage reference goes straight to the base
        /// and is overwritten by the cached field the next time Enabled is set to true.
        /// </summary>
        public new System.Drawing.Image ImageNormalLeft
        {
            get { return base.ImageNormalLeft; }
            set
            {
                this._leftEnabled = value;
                base.ImageNormalLeft = value;
            }
        }
        public new System.Drawing.Image ImageNormalCenter
        {
            get { return base.ImageNormalCenter; }
            set
            {
                this._centerEnabled = value;
                base.ImageNormalCenter = value;
            }
        }
        public new System.Drawing.Image ImageNormalRight
        {
            get { return base.ImageNormalRight; }
            set
            {
                this._rightEnabled = value;
                base.ImageNormalRight = value;
            }
        }
        /// <summary>
        /// The mouse-over images are what Enabled = true restores to the base ImageMouseOver*
        /// properties.
        /// </summary>
        public new System.Drawing.Image ImageMouseOverLeft
        {
            get { return base.ImageMouseOverLeft; }
            set
            {
                this._leftFocused = value;
                base.ImageMouseOverLeft = value;
            }
        }
        public new System.Drawing.Image ImageMouseOverCenter
        {
            get { return base.ImageMouseOverCenter; }
            set
            {
                this._centerFocused = value;
                base.ImageMouseOverCenter = value;
            }
        }
        public new System.Drawing.Image ImageMouseOverRight
        {
            get { return base.ImageMouseOverRight; }
            set
            {
                this._rightFocused = value;
                base.ImageMouseOverRight = value;
            }
        }
        /// <summary>
        /// The pressed images are what Enabled = true restores to the base ImagePressed*
        /// properties.
        /// </summary>
        public new System.Drawing.Image ImagePressedLeft
        {
            get { return base.ImagePressedLeft; }
            set
            {
                this._leftPressed = value;
                base.ImagePressedLeft = value;
            }
        }
        public new System.Drawing.Image ImagePressedCenter
        {
            get { return base.ImagePressedCenter; }
            set
            {
                this._centerPressed = value;
                base.ImagePressedCenter = value;
            }
        }
        public new System.Drawing.Image ImagePressedRight
        {
            get { return base.ImagePressedRight; }
            set
            {
                this._rightPressed = value;
                base.ImagePressedRight = value;
            }
        }

        /// <summary>
        /// Designer container created by InitializeComponent and disposed together with the
        /// control.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Called by both constructors before _buttonEnabled is read, so components is set before
        /// any Dispose call.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
