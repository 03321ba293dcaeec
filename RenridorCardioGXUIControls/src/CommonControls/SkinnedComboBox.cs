/*
 * Provides an owner-drawn combo box whose list entries can be disabled one by one. Entries are
 * expected to be ComboBoxItem objects, which wrap any object for display and carry an ItemEnabled
 * flag plus their own font and fore colour. The drop-down list is painted by the DrawItem handler,
 * while the closed box is painted in OnPaint through SkinnedComboBoxRenderer using a ComboBoxState
 * that the mouse, focus and Enabled handlers keep current. OnSelectedIndexChanged accepts only
 * enabled ComboBoxItem entries, restores the last accepted index for anything else, and raises
 * OnItemChanged after each accepted change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing;

namespace Renridor.CardioGX.UI.Controls.CommonControls
{
    /// <summary>
    /// A list entry that shows its ContainedObject's text; as a Control it also supplies the Font
    /// and ForeColor used to draw it when enabled.
    /// </summary>
    public class ComboBoxItem : Control
    {

        /// <summary>
        /// Defaults to false, so a new item is drawn as disabled and its selection is reverted
        /// until this is set to true.
        /// </summary>
        public bool ItemEnabled;

        public object ContainedObject;

        //Override toString() to return text to be displayed in the list
        public override string ToString()
        {
            if (ContainedObject != null)
            {
                return ContainedObject.ToString();
            }
            else
            {
                return "";
            }
        }

        //parameterless constructor
        public ComboBoxItem()
        {
            ContainedObject = null;
        }

        //parametarized constructor
        public ComboBoxItem(object containedObject): this()
        {
            ContainedObject = containedObject;
        }
    }

    public class SkinnedComboBox : ComboBox
    {
        private Color _dropdownListBackgroundColor;
        private Brush _dropdownListBackgroundBrush;
        /// <summary>
        /// The disabled-item fields stay at Color.Empty or null until set, which makes their
        /// properties fall back to the control's own colours and font.
        /// </summary>
        private Color _disabledItemsForeColor;
        private Color _disabledItemsBackColor;
        private Font _disabledItemsFont;
        /// <summary>
        /// Index of the last accepted selection; it starts at -1, so a rejected first choice falls
        /// back to no selection.
        /// </summary>
        private int _oldSelectedIndex = -1;

        private IContainer components;
        /// <summary>
        /// Raised after base.OnSelectedIndexChanged, only for accepted selections, with this combo
        /// box as sender.
        /// </summary>
        public EventHandler OnItemChanged;

        /// <summary>
        /// Visual state passed to the renderer in OnPaint; the mouse, focus and Enabled handlers
        /// update it, mostly followed by a repaint request.
        /// </summary>
        protected System.Windows.Forms.VisualStyles.ComboBoxState _state = System.Windows.Forms.VisualStyles.ComboBoxState.Normal;

        public SkinnedComboBox()
        {
            InitializeComponent();
            Initialize();
        }

        public SkinnedComboBox(IContainer container)
        {
            if (container == null)
            {
                throw new System.ArgumentNullException("container");
            }

            container.Add(this);

            InitializeComponent();
            Initialize();
        }

        private void Initialize()
        {
            // UserPaint: Your code, not Windows, will paint the control's surface. This allows you to create owner-drawn controls.
            // SupportsTransparentBackColor: The control accepts a background color with an alpha component less than 255 to simulate transparency.
            // DoubleBuffer: Draws the control using a double-buffer. Painting is done in an off-screen buffer and then copied to the screen 
            // to avoid flicker.
            SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor |
                ControlStyles.DoubleBuffer, true);
            // A transparent BackColor is only accepted once SupportsTransparentBackColor is on, so
            // this has to follow SetStyle.
            BackColor = Color.Transparent;

            _dropdownListBackgroundColor = Color.FromArgb(243, 243, 243);

            // Created once and reused for every unselected enabled entry; DropDownBackColor
            // replaces it when the colour changes.
            _dropdownListBackgroundBrush = new SolidBrush(_dropdownListBackgroundColor);

            // OwnerDrawFixed makes the list raise DrawItem for each entry, which
            // ColorComboBox_DrawItem handles.
            DrawMode = DrawMode.OwnerDrawFixed;

            DrawItem += new DrawItemEventHandler(this.ColorComboBox_DrawItem);
        }

        public virtual Color DropDownBackColor
        {
            get
            {
                return _dropdownListBackgroundColor;
            }
            set
            {
                _dropdownListBackgroundColor = value;
                // The old brush is disposed before it is replaced, so repeated colour changes do
                // not pile up undisposed brushes.
                _dropdownListBackgroundBrush.Dispose();
                _dropdownListBackgroundBrush = new SolidBrush(_dropdownListBackgroundColor);

                Invalidate();
            }
        }

        public virtual Color DisabledItemsForeColor
        {
            get
            {
                // Color.Empty means unset, so assigning Color.Empty restores the fallback to
                // ForeColor.
                if (_disabledItemsForeColor == Color.Empty)
                {
                    return this.ForeColor;
                }
                return _disabledItemsForeColor;
            }
            set
            {
                _disabledItemsForeColor = value;
            }
        }
        public virtual Color DisabledItemsBackColor
        {
            get
            {
                if (_disabledItemsBackColor == Color.Empty)
                {
                    // Falls back to DropDownBackColor, so disabled entries share the list
                    // background unless a colour is set.
                    return this.DropDownBackColor;
                }
                return _disabledItemsBackColor;
            }
            set
            {
                _disabledItemsBackColor = value;
            }
        }
        public virtual Font DisabledItemsFont
        {
            get
            {
                if (_disabledItemsFont == null)
                {
                    return this.Font;
                }
                return _disabledItemsFont;
            }
            set
            {
                _disabledItemsFont = value;
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            _state = System.Windows.Forms.VisualStyles.ComboBoxState.Hot;
            Invalidate();

            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // Leaving with focus keeps the Hot look, since focus alone shows as Hot.
            _state = (this.Focused ? System.Windows.Forms.VisualStyles.ComboBoxState.Hot : System.Windows.Forms.VisualStyles.ComboBoxState.Normal);
            Invalidate();

            base.OnMouseLeave(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // Only a left press shows as Pressed; other buttons go back to the focus-based state.
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                _state = System.Windows.Forms.VisualStyles.ComboBoxState.Pressed;
            }
            else
            {
                _state = (this.Focused ? System.Windows.Forms.VisualStyles.ComboBoxState.Hot : System.Windows.Forms.VisualStyles.ComboBoxState.Normal);
            }
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            _state = (this.Focused ? System.Windows.Forms.VisualStyles.ComboBoxState.Hot : System.Windows.Forms.VisualStyles.ComboBoxState.Normal);
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);

            _state = System.Windows.Forms.VisualStyles.ComboBoxState.Normal;
            Invalidate();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);

            // Unlike the other handlers, no repaint is requested here.
            _state = System.Windows.Forms.VisualStyles.ComboBoxState.Hot;
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);

            _state = (this.Enabled ? System.Windows.Forms.VisualStyles.ComboBoxState.Normal : System.Windows.Forms.VisualStyles.ComboBoxState.Disabled);
            Invalidate();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);

            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        { 
            base.OnPaintBackground(e);

            Size arrowSize = SkinnedComboBoxRenderer.GetRightImageSize(SkinnedStyle.Grey);
            Rectangle textBoxBounds, dropDownButtonBounds;

            // The drop-down button takes the arrow image's width at the right and the text box the
            // rest, e.g. a 120-pixel client width and a 17-pixel arrow give text 0 to 103 and
            // button 103 to 120.
            textBoxBounds = new Rectangle(this.ClientRectangle.Left, this.ClientRectangle.Top, this.ClientRectangle.Right - arrowSize.Width, this.ClientRectangle.Height);
            dropDownButtonBounds = new Rectangle(new Point(textBoxBounds.Right, this.ClientRectangle.Top), new Size(arrowSize.Width, this.ClientRectangle.Height));
            // With nothing selected the box is drawn with empty text.
            if (SelectedItem != null)
            {
                SkinnedComboBoxRenderer.DrawTextBox(e.Graphics, textBoxBounds, SelectedItem.ToString(), this.Font, _state, SkinnedStyle.Grey);
            }
            else
            {
                SkinnedComboBoxRenderer.DrawTextBox(e.Graphics, textBoxBounds, string.Empty, this.Font, _state, SkinnedStyle.Grey);
            }

            SkinnedComboBoxRenderer.DrawDropDownButton(e.Graphics, dropDownButtonBounds, _state, SkinnedStyle.Grey);

        }

        [Browsable(false)]
        public List<ComboBoxItem> ComboBoxItems
        {
            get
            {
                // Each get builds a new list; entries that are not ComboBoxItem become null, so
                // indexes still line up with Items.
                List<ComboBoxItem> myItems = new List<ComboBoxItem>();
                foreach (object o in this.Items)
                {
                    ComboBoxItem item = o as ComboBoxItem;
                    myItems.Add(item);
                }

                return myItems;
            }
        }

        #region Drawing

        internal void ColorComboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            //Nothing to draw without a valid item index
            if (e.Index < 0)
            {
                return;
            }

            // The edit portion is not drawn here; invalidating leaves it to OnPaint, which draws
            // the closed box.
            if ((e.State & DrawItemState.ComboBoxEdit) != DrawItemState.ComboBoxEdit)
            {
                if ((e.State & DrawItemState.Selected) != DrawItemState.Selected)
                {
                    // The type check comes first, so ComboBoxItems is only indexed where its entry
                    // is not null.
                    if (this.Items[e.Index] is ComboBoxItem && !this.ComboBoxItems[e.Index].ItemEnabled)
                    {
                        e.Graphics.FillRectangle(new SolidBrush(this.DisabledItemsBackColor), e.Bounds);
                    }
                    else
                    {
                        e.Graphics.FillRectangle(_dropdownListBackgroundBrush, e.Bounds);
                    }
                }
                else
                {
                    // Selected entries get the system highlight background whatever their
                    // ItemEnabled value.
                    e.DrawBackground();
                }

                StringFormat stringFormat = new StringFormat();
                stringFormat.Trimming = StringTrimming.EllipsisCharacter;

                if (this.Items[e.Index] is ComboBoxItem)
                {
                  
                     ComboBoxItem myItem = this.Items[e.Index] as ComboBoxItem;
                     if (!myItem.ItemEnabled)
                     {
                         // Disabled entries use the disabled font and colour; the transparent text
                         // background keeps the fill drawn above.
                         TextRenderer.DrawText(e.Graphics, myItem.ToString(), this.DisabledItemsFont, e.Bounds, this.DisabledItemsForeColor, Color.Transparent, TextFormatFlags.EndEllipsis);
                     }
                     else
                     {
                         // Enabled entries use the item's own Control Font and ForeColor rather
                         // than the combo box's.
                         TextRenderer.DrawText(e.Graphics, myItem.ToString(), myItem.Font, e.Bounds, myItem.ForeColor, Color.Transparent, TextFormatFlags.EndEllipsis);
                     }
               }
                else
                {
                    // Entries that are not ComboBoxItem use the font and colours supplied by the
                    // event arguments.
                    TextRenderer.DrawText(e.Graphics, this.Items[e.Index].ToString(), e.Font, e.Bounds, e.ForeColor, e.BackColor, TextFormatFlags.EndEllipsis);
                }

                e.DrawFocusRectangle();
            }
            else
            {
                this.Invalidate();
            }
        }

        #endregion

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            // Only an enabled ComboBoxItem is accepted; plain entries and an empty selection go to
            // the else branch.
            if (this.SelectedItem is ComboBoxItem && ((ComboBoxItem)this.SelectedItem).ItemEnabled)
            {
                // For items A (enabled) and B (disabled): picking A stores 0 and raises
                // OnItemChanged; picking B sets SelectedIndex back to 0, which re-enters here,
                // accepts A and raises OnItemChanged again.
                _oldSelectedIndex = this.SelectedIndex;
                base.OnSelectedIndexChanged(e);
                if (OnItemChanged != null)
                {
                    OnItemChanged(this, e);
                }
            }
            else
            {
                // Setting SelectedIndex runs this method again for the restored entry. An index
                // that no longer exists in the list falls back to no selection.
                if (_oldSelectedIndex >= this.Items.Count)
                {
                    _oldSelectedIndex = -1;
                }
                this.SelectedIndex = _oldSelectedIndex;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The component container is only disposed on an explicit Dispose, not during
            // finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
