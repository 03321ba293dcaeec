/*
 * Shows an assigned ISportZoneCollection as a vertical stack of SportZonePanel children, one per
 * in-use zone, filling the panel's width. The setters for the collection, spacing, line splitting
 * and text alignment each call UpdateSportZones. That method throws away the current children and
 * builds new ones from the panel's current settings and font. Each child's height comes from
 * SportZoneHeight, which shares the panel's height among the zones after taking out the gaps. Both
 * constructors turn on double-buffered user painting before the designer setup runs.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using Renridor.CardioGX.Engine.DAL;
using Renridor.CardioGX.Engine;

namespace Renridor.CardioGX.UI.Controls.UserControls
{
    public class SportZoneCollectionPanel : Panel
    {
        private ISportZoneCollection _sportZoneCollection;
        private IContainer components;
        /// <summary>
        /// Copied into each child's SplitInTwoLines only when UpdateSportZones rebuilds the
        /// children.
        /// </summary>
        private bool _splitZoneInTwoLines = true;
        /// <summary>
        /// Gap in pixels between stacked zone panels; SportZoneHeight also subtracts it from the
        /// available height.
        /// </summary>
        private int _interHeight = 2;
        private ContentAlignment _sportZoneTextAlign = ContentAlignment.MiddleCenter;

        public SportZoneCollectionPanel()
        {
            // eliminates the flickering on updating
            SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);

            InitializeComponent();
        }

        public SportZoneCollectionPanel(IContainer container)
        {
            // eliminates the flickering on updating
            SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);

            // Registering with the container lets it dispose this panel together with its other
            // components.
            container.Add(this);
            InitializeComponent();
        }

        [Browsable(true)]
        public bool SplitZonesInTwoLines
        {
            get
            {
                return _splitZoneInTwoLines;
            }
            set
            {
                _splitZoneInTwoLines = value;
                // Unlike SportZoneCollection and InterHeight, this setter rebuilds the children
                // even when the value has not changed.
                UpdateSportZones();
            }
        }

        [Browsable(true)]
        public ISportZoneCollection SportZoneCollection
        {
            get
            {
                return _sportZoneCollection;
            }
            set
            {
                // This is a reference comparison, so assigning the same collection again does not
                // rebuild. Nothing here listens for changes inside the collection, so those need
                // an explicit UpdateSportZones call.
                if (value != _sportZoneCollection)
                {
                    _sportZoneCollection = value;
                    UpdateSportZones();
                }
            }
        }

        [Browsable(true)]
        public int InterHeight
        {
            get
            {
                return _interHeight;
            }
            set
            {
                if (value != _interHeight)
                {
                    _interHeight = value;
                    UpdateSportZones();
                }
            }
        }

        [Browsable(false)]
        public int SportZoneHeight
        {
            get
            {
                // Integer division: with Height 100, InterHeight 2 and Count 4, the result is (100
                // - 2*3) / 4 = 94 / 4 = 23. This divides by Count, while UpdateSportZones creates
                // InUseZonesCount panels.
                return (Height - InterHeight * (SportZoneCollection.Count - 1)) / (SportZoneCollection.Count);
            }
        }

        [Browsable(true)]
        public ContentAlignment SportZoneTextAlign
        {
            get
            {
                return _sportZoneTextAlign;
            }
            set
            {
                _sportZoneTextAlign = value;
                UpdateSportZones();
            }
        }

        public void UpdateSportZones()
        {
            // Holding layout back while children are added and sized avoids a layout pass for each
            // child; the finally block resumes layout even if a child setter throws.
            SuspendLayout();
            try
            {
                Controls.Clear();

                if (SportZoneCollection != null)
                {
                    for (int iZone = 0; iZone < SportZoneCollection.InUseZonesCount; iZone++ )
                    {
                        SportZonePanel sportZonePanel = new SportZonePanel();

                        sportZonePanel.SplitInTwoLines = SplitZonesInTwoLines;
                        sportZonePanel.TextAlign = SportZoneTextAlign;
                        // The font is read only at rebuild time, so a later Font change appears
                        // only after the next UpdateSportZones call.
                        sportZonePanel.Font = Font;
                        sportZonePanel.SportZones = SportZoneCollection;
                        sportZonePanel.SportZoneIndex = iZone;

                        Controls.Add (sportZonePanel);
                        
                        sportZonePanel.Width = Width;
                        sportZonePanel.Height = SportZoneHeight;
                        
                        sportZonePanel.Left = 0;
                        // Each panel is offset by its height plus the gap; with height 23 and gap
                        // 2, the Tops are 0, 25, 50 and 75.
                        sportZonePanel.Top = ((sportZonePanel.Height + InterHeight) * iZone);
                    }
                }
            }
            finally
            {
                ResumeLayout();
            }
        }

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
