/*
 * Displays one sport zone summary row of four labels: the zone name, its limits as a percent
 * range, a TimeInSportzoneLabel given the zone color and percent, and the absolute time in zone.
 * Setting SummaryData stores the value and then refreshes the labels on the UI thread. Null data
 * or an empty Name hides every label.
 */
using System;
using System.Windows.Forms;

namespace Renridor.CardioGX.UI.Controls.UserControls
{
    public partial class SportZoneSummaryRowControl : UserControl
    {
        private delegate void UpdateControlDelegate();
        private UpdateControlDelegate updateControlDelegate;

        private SportZoneSummaryRowData summaryData = new SportZoneSummaryRowData();
        
        public SportZoneSummaryRowControl()
        {
            InitializeComponent();
            // Built once so the SummaryData setter can hand it to Invoke without allocating on
            // each update.
            this.updateControlDelegate = new UpdateControlDelegate(UpdateControl);
        }         

        public SportZoneSummaryRowData SummaryData
        {
            get { return this.summaryData; }
            set
            {
                this.summaryData = value;   
                // Invoke blocks until UpdateControl has run on the thread that created the
                // control, which is the only thread allowed to touch the labels.
                if (this.InvokeRequired) this.Invoke(this.updateControlDelegate);
                else this.UpdateControl();
            }
        }

        private void UpdateControl()
        {
            // if data is empty, clear control content, then return
            if (summaryData == null || summaryData.Name == "")
            {
                // Labels are hidden rather than cleared, so their old text stays but is not shown.
                this.lblSportZoneLimits.Visible = this.lblSportZoneName.Visible =
                    this.lblTimeInZonePercent.Visible = this.lbltimeInZoneAbs.Visible = false;
                return;
            }
            else
            {
                this.lblSportZoneLimits.Visible = this.lblSportZoneName.Visible = 
                    this.lblTimeInZonePercent.Visible = this.lbltimeInZoneAbs.Visible = true;
            }

            // For example, LimitMin 60 and LimitMax 70 give "60 - 70%".
            lblSportZoneLimits.Text = String.Format("{0} - {1}%", summaryData.LimitMin, summaryData.LimitMax);
            lblSportZoneName.Text = summaryData.Name;            
            if (this.summaryData != null)
            {
                lblTimeInZonePercent.SportzoneColor = summaryData.Color;
                lblTimeInZonePercent.Percent = summaryData.TimeInZonePercent;                
            }
            lbltimeInZoneAbs.Text = summaryData.TimeInZoneAbs.ToString();
        }
    }
}
