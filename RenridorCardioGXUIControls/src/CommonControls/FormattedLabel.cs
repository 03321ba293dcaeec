using System;
using System.Windows.Forms;

namespace Renridor.CardioGX.UI.Controls.CommonControls
{
    /// <summary>
    /// Label, which can be embedded to container
    /// to allow Text property to be dynamically
    /// formatted (e.g. multilanguage use)
    /// </summary>
    public class FormattedLabel : Label
    {

        const int TXT_SHIFT = 4;
        int _lineIndex;
        int _xPos;
        int _wordWidth;

        /// <summary>
        /// Null means the template is shown as it is, unformatted.
        /// </summary>
        object[] _formatObjects;

        /// <summary>
        /// Holds the template, for example "{0} bpm". base.Text holds what is shown.
        /// </summary>
        string _originalText;
        
        /// <summary>
        /// Constructs label
        /// </summary>
        public FormattedLabel()
        {
            InitializeComponent();
            _originalText = base.Text;
        }

        /// <summary>
        /// Constructs label with support for adding itself to some IContainer
        /// control.
        /// </summary>
        /// <param name="container"></param>
        public FormattedLabel(System.ComponentModel.IContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }
            container.Add(this);

            InitializeComponent();
            _originalText = base.Text;
        }

        /// <summary>
        /// Objects to use when assigning dynamically
        /// format string value to Text property value.
        /// </summary>
        public object[] FormatObjects
        {
            // With template "{0} bpm" and values { 72 }, the label shows "72 bpm". string.Format
            // throws FormatException if the template refers to an index past the end of the array.
            set
            {
                _formatObjects = value;

                if (_formatObjects != null)
                {
                    base.Text = string.Format(_originalText, _formatObjects);
                }
                else
                {
                    base.Text = _originalText;
                }
                Invalidate();
            }
            get { return _formatObjects; }
        }

        /// <summary>
        /// Replacement for Label's text property. This
        /// setter allow formatting values to be stored as well
        /// delegation assignment to Labels original Text property.
        /// </summary>
        public new string Text
        {
            set
            {

                // This stores a new template and shows it raw. Formatting is applied only when
                // FormatObjects is assigned again.
                _originalText = value;
                if (!base.Text.Equals(_originalText))
                {
                    base.Text = _originalText;
                }
            }
            // Returns the displayed text, which may be formatted, not the stored template.
            get { return base.Text; }
        }

        /// <summary>
        /// Handle for disposing designer components
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer components initializer
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        private System.ComponentModel.IContainer components;
    }
}
