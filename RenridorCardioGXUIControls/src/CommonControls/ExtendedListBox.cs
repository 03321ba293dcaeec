using System;
using System.Windows.Forms;
using System.Drawing;

namespace Renridor.CardioGX.UI.Controls.CommonControls
{
    /// <summary>
    /// Extends ListBox with SelectedItemBackgroundColor property
    /// to allow custom highlight color for list items
    /// </summary>
    public class ExtendedListBox : ListBox
    {

        /// <summary>
        /// Shared by every item drawn: text is left-aligned and vertically centred in the item
        /// bounds.
        /// </summary>
        private StringFormat textFormat;

        System.Drawing.Color _selectedItemBackgroundColor = SystemColors.Highlight;

        /// <summary>
        /// Constructs <code>ExtendedListBox</code>
        /// </summary>
        public ExtendedListBox() : base()
        {
            InitializeComponent();
            
            // OnDrawItem is only called in an owner-draw mode. Fixed mode gives every item the
            // same height.
            this.DrawMode = DrawMode.OwnerDrawFixed;
            textFormat = new StringFormat();
            textFormat.Alignment = System.Drawing.StringAlignment.Near;
            textFormat.LineAlignment = System.Drawing.StringAlignment.Center;
        }

        /// <summary>
        /// Constructs <code>ExtendedListBox</code>
        /// </summary>
        public ExtendedListBox(System.ComponentModel.IContainer container)
        {
            // Checked before Add, so a null container leaves nothing half-built. Once added, the
            // container takes part in disposing this control.
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }
            container.Add(this);

            InitializeComponent();

            this.DrawMode = DrawMode.OwnerDrawFixed;

            textFormat = new StringFormat();
            textFormat.Alignment = System.Drawing.StringAlignment.Near;
            textFormat.LineAlignment = System.Drawing.StringAlignment.Center;
        }


        /// <summary>
        /// Color to use with selected item's background.
        /// Default is SystemColors.Highlight
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        public Color SelectedItemBackgroundColor
        {
            set { 
                _selectedItemBackgroundColor = value;
                // Repaints at once, so a change shows without waiting for the next selection
                // change.
                this.Invalidate();
            }

            get { return _selectedItemBackgroundColor; }
        }



        /// <summary>
        /// Overrides painting of control items with
        /// support for setting SelectedItemBackgroundColor
        /// property value as background color for selected item.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            //This new handler allow us to customize how we draw the ListBox.
            SolidBrush b;
            // State is a set of flags (for example Selected together with Focus), so Selected is
            // tested as a bit rather than by equality.
            bool elementSelected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;
            if (elementSelected)
            {
                b = new SolidBrush(this.SelectedItemBackgroundColor);
            }
            else
            {
                b = new SolidBrush(this.BackColor);
            }

            // The whole item area is painted first, so text from an earlier paint does not show
            // through.
            e.Graphics.FillRectangle(b, e.Bounds);

            //Draws the rectangle around the ListBox item.
            e.DrawFocusRectangle();

            // Index is -1 when there is no item to draw, such as in an empty list. ListViewItem's
            // text is drawn directly, because its ToString adds a type prefix.
            if (e.Index != -1 && this.Items.Count > 0 && this.Items[e.Index] is ListViewItem)
            {
                e.Graphics.DrawString(((ListViewItem)this.Items[e.Index]).Text, e.Font, new SolidBrush(this.ForeColor), e.Bounds, textFormat);
            }
            else if (e.Index != -1 && this.Items.Count > 0)
            {
                e.Graphics.DrawString(Items[e.Index].ToString(), e.Font, new SolidBrush(this.ForeColor), e.Bounds, textFormat);
            }
            else
            {
                e.Graphics.DrawString(string.Empty, e.Font, new SolidBrush(this.ForeColor), e.Bounds, textFormat);
            }

            // Raises DrawItem after the custom painting, so handlers draw on top of it.
            base.OnDrawItem(e);
        }



        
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

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
