using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Renridor.CardioGX.UI.Controls.CommonControls;

namespace Renridor.CardioGX.UI.Controls.UserControls
{
    /// <summary>
    /// One heart-rate zone row: colour button, name, low limit numeric, high limit label or
    /// numeric, and in-use checkbox; reports every change to the host through events.
    /// </summary>
    public class SportZone : UserControl
    {
        #region threshold enum

        /// <summary>
        /// SportZoneValue type: HR/Threshold
        /// </summary>
        public enum SportZoneValueType
        {
            /// <summary>
            /// HR
            /// </summary>
            HR = 0,
            /// <summary>
            /// Treshold
            /// </summary>
            Threshold
        }

        #endregion

        #region Constants

        /// <summary>
        /// Low value range used by threshold zones in ReInit.
        /// </summary>
        private const int ZONE_LOW_MAXIMUM = 5;
        private const int ZONE_LOW_MINIMUM = 0;

        private const int COLOR_PADDING_WIDTH = 3;
        private const int COLOR_PADDING_HEIGHT = 2;

        #endregion Constants

        #region Events

        /// <summary>
        /// Occurs when SportZoneLowValue changes
        /// </summary>
        public event EventHandler<IntegerValueEventArgs> LowValueChanged;

        /// <summary>
        /// Occurs when SportZoneHighValue changes
        /// </summary>
        public event EventHandler<IntegerValueEventArgs> HighValueChanged;

        /// <summary>
        /// Occurs on InUse checkbox checked
        /// </summary>
        public event EventHandler<EventArgs> InUseChecked;

        /// <summary>
        /// Occurs on zonename changed
        /// </summary>
        public event EventHandler<EventArgs> NameChanged;

        /// <summary>
        /// Occurs on zonecolor changed
        /// </summary>
        public event EventHandler<EventArgs> ColorChanged;

        #endregion Events

        #region Fields

        /// <summary>
        /// Back colour used to mark an empty zone name as invalid.
        /// </summary>
        private Color SPORT_ZONE_TEXT_DEFAULT_BACK_COLOR = Color.Red;

        private int _sportZoneHighValue = 100;
        private int _sportZoneLowValue = 1;
        private int _upperLimitMax = 100;
        private bool _isThrSportZone = false; // false: training Zone (Low~High) true: Threshold(lower threshold, upper threshold)
        /// <summary>
        /// True while InitEmpty or ReInit run; suppresses LowValueChanged so programmatic values
        /// are not reported as user changes.
        /// </summary>
        private bool _inInit;
        private bool _thresholdLayoutSet;

        /// <summary>
        /// While true, an empty zone name passes validation; only ReInit clears it and only
        /// InitEmpty sets it again.
        /// </summary>
        private bool _isEmpty = true;
        private ColorDialog _colorDialog;

        private string _toolTipEnableSportZone = "Check to enable zone.";
        private string _toolTipDisableSportZone = "Uncheck to disable zone.";

        /// <summary>
        /// Set only inside the ZoneInUse setter to suppress LowValueChanged and the checkbox
        /// handler.
        /// </summary>
        private bool disableZoneInUseEvents;
        private string _tooltipText;
        private bool _tooltipEnabled;
        /// <summary>
        /// Custom colours in Win32 form, kept between colour dialog openings.
        /// </summary>
        private List<int> _colors = new List<Int32>();
        private Color _color;

        private IContainer components;
        private SkinnedNumericUpDown nudSportZoneLowValue;
        private Label lblSportZoneHighValue;
        private ToolTip _sportZoneNameToolTip;
        private TextBox txtName;
        private ErrorProvider errorProviderTextBoxes;
        private ColorDialog colorDialog;
        private ToolTip checkBoxToolTip;
        private SkinnedNumericUpDown nudSportZoneHighValue;
        private SkinnedCheckBox chkZoneInUse;
        private ColorSelectButton btnColor;
        #endregion

        #region Constructor with parameters

        /// <summary>
        /// Creates a new SportZone instance
        /// </summary>
        public SportZone()
        {
            this.InitializeComponent();

            // Text is set from Value so the shown text matches the value.
            this.nudSportZoneLowValue.Value = 0;
            this.nudSportZoneLowValue.Text = this.nudSportZoneLowValue.Value.ToString();
        }

        #region Event Handlers
        /// <summary>
        /// Only the high value label follows the control's font.
        /// </summary>
        protected override void OnFontChanged(EventArgs e)
        {
            this.lblSportZoneHighValue.Font = this.Font;
        }
        #endregion

        /// <summary>
        /// Creates a new SportZone instance
        /// </summary>
        /// <param name="sportZoneName">Sport zone name</param>
        /// <param name="sportZoneColor">Sport zone color</param>
        /// <param name="sportZoneLowValue">Sport zone low value</param>
        public SportZone(string sportZoneName, Color sportZoneColor, int sportZoneLowValue)
        {
            this.InitializeComponent();
            // This constructor hides the in-use checkbox; the parameterless one keeps it visible.
            this.chkZoneInUse.Visible = false;
            this.SportZoneName = sportZoneName;
            this.SportZoneColor = sportZoneColor;
            this.nudSportZoneLowValue.Minimum = 0;
            // Maximum equals the given value, so the low value can be lowered from here but never
            // raised.
            this.nudSportZoneLowValue.Maximum = sportZoneLowValue;
            this.nudSportZoneLowValue.Value = sportZoneLowValue;
            this.nudSportZoneLowValue.Text = this.nudSportZoneLowValue.Value.ToString();
        }

        /// <summary>
        /// Initializes this instance
        /// </summary>
        public void InitEmpty()
        {
            // _inInit keeps LowValueChanged quiet while the values below are set; _isEmpty lets
            // the empty name pass validation without turning the box red.
            this._inInit = true;
            this._isEmpty = true;
            this.chkZoneInUse.Checked = true;
            this.chkZoneInUse.Visible = false;
            this.SportZoneName = "";
            this.SportZoneColor = Color.Gray;
            this.nudSportZoneLowValue.Minimum = 0;
            this.nudSportZoneLowValue.Maximum = 100;
            // Value 1 is kept internally while the shown text is cleared, so the field looks
            // blank.
            this.nudSportZoneLowValue.Value = 1;
            this.nudSportZoneLowValue.Text = "";
            this.lblSportZoneHighValue.Text = "";
            this._inInit = false;
        }

        /// <summary>
        /// Reinitializes this instance
        /// </summary>
        /// <param name="name">name</param>
        /// <param name="color">color</param>
        /// <param name="type">type</param>
        /// <param name="upperLimitMax">upperLimitMax</param>
        /// <param name="upperLimit">upperLimit</param>
        /// <param name="lowerLimit">lowerLimit</param>
        public void ReInit(string name, Color color, SportZoneValueType type, int upperLimitMax, int upperLimit, int lowerLimit)
        {
            _inInit = true;
            // Cleared before the name is assigned, so an empty name passed in is flagged as
            // invalid straight away.
            _isEmpty = false;
            this.chkZoneInUse.Visible = false;
            this.SportZoneName = name;
            this.SportZoneColor = color;
            // Must come before SportZoneHighValue below, whose setter throws ArgumentException for
            // values above UpperLimitMax.
            this.UpperLimitMax = upperLimitMax;
            if (type == SportZoneValueType.Threshold)
            {
                this.SetThresholdLayout = true;
                // IsThreshold is set before SportZoneHighValue, so that setter only stores the
                // value and leaves the label, the high numeric and the low maximum as they are.
                this.IsThreshold = true;
                this.nudSportZoneLowValue.Minimum = ZONE_LOW_MINIMUM;
                this.nudSportZoneLowValue.Maximum = ZONE_LOW_MAXIMUM;
                this.HighLimitVisible = true;
                this.LowLimitVisible = true;
                this.SportZoneHighValue = upperLimit;
                
            }
            else
            {
                this.nudSportZoneLowValue.Minimum = 0;
                this.nudSportZoneLowValue.Maximum = upperLimit;
                this.nudSportZoneLowValue.Value = lowerLimit;
                this.SportZoneHighValue = upperLimit;
            }
            // Set the field directly because the ValueChanged handler skips its own update while
            // _inInit is true, so the stored low value would otherwise stay stale.
            this._sportZoneLowValue = lowerLimit;
            // lowerLimit is expected to fall within the Minimum..Maximum set in the branch above,
            // which is 0..5 for threshold zones.
            this.nudSportZoneLowValue.Value = lowerLimit;
            this.nudSportZoneLowValue.Text = this.nudSportZoneLowValue.Value.ToString();
            _inInit = false;
        }
        #endregion Constructor with parameters

        #region Event Handlers

        /// <summary>
        /// Handles the ValueChanged event of the SportZoneLowValueRangeNumericUpDown control
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data</param>
        private void nudSportZoneLowValue_ValueChanged(object sender, NumericUpDownEventArgs e)
        {
            // _sportZoneLowValue follows the control only here, so changes made during init or
            // the ZoneInUse setter leave SportZoneLowValue unchanged.
            if (!_inInit && !disableZoneInUseEvents)
            {
                _sportZoneLowValue = (int)nudSportZoneLowValue.Value;
                if (LowValueChanged != null)
                {
                    IntegerValueEventArgs eventArgs = new IntegerValueEventArgs(e.OldValue, e.NewValue);
                    LowValueChanged(this, eventArgs);
                }
            }
        }

        /// <summary>
        /// Handles the NameChanged event of the team2SportZone control
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data</param>
        private void team2SportZone_NameChanged(object sender, EventArgs e)
        {
            if (NameChanged != null)
            {
                NameChanged(this, e);
            }

        }

        private void team2SportZone_ColorChanged(object sender, EventArgs e)
        {
            if (ColorChanged != null)
            {
                ColorChanged(this, e);
            }
        }
        #endregion Event Handlers

        #region Properties
        /// <summary>
        /// Gets or sets the string presenting the tool tip text to the user if the sport zone gets enabled
        /// </summary>
        [Browsable(true)]
        [Category("Misc")]
        [Localizable(true)]
        public string ToolTipEnableSportZone
        {
            get { return _toolTipEnableSportZone; }
            set { _toolTipEnableSportZone = value; }
        }

        /// <summary>
        /// Gets or sets the string presenting the tool tip text to the user if the sport zone gets disabled
        /// </summary>
        [Browsable(true)]
        [Category("Misc")]
        [Localizable(true)]
        public string ToolTipDisableSportZone
        {
            get { return _toolTipDisableSportZone; }
            set { _toolTipDisableSportZone = value; }
        }

        /// <summary>
        /// Gets or sets the value indicating wether the sport zone is in use or not 
        /// </summary>
        [Category("Sport Zone")]
        public bool ZoneInUse
        {
            get { return chkZoneInUse.Checked; }
            set 
            {
                // disableZoneInUseEvents flag is needed between LowValueChanged and HighValueChanged events
                // because it is not possible to know when UI controls are ready to update their values

                disableZoneInUseEvents = true;
                chkZoneInUse.Checked = value;
                // Disabling the control also disables its children, including the checkbox, so the
                // user cannot re-check it and re-enabling has to come through this setter.
                this.Enabled = value;
                // Unchecked shows 0 and "- 0%" but keeps the stored low and high values, so
                // checking again restores them.
                nudSportZoneLowValue.Value = chkZoneInUse.Checked ? SportZoneLowValue : 0;
                lblSportZoneHighValue.Text = string.Format("- {0}%", chkZoneInUse.Checked ? _sportZoneHighValue.ToString() : "0");
                disableZoneInUseEvents = false;
            }
        }

        /// <summary>
        /// Gets or sets the ColorDialog for this SportZone instance
        /// </summary>
        public ColorDialog ColorDialog
        {
            get
            {
                // Falls back to the designer-created dialog when no external one has been
                // assigned.
                if (_colorDialog == null)
                {
                    return colorDialog;
                }
                return _colorDialog;
            }
            set
            {
                _colorDialog = value;
            }
        }


        #region Dynamical creator access to base controls

        /// <summary>
        /// Returns/sets the value indicating whether textbox is visible or not
        /// </summary>
        public bool IsAnaerobicThreshold
        {
            get
            {
                return this.nudSportZoneHighValue.Visible;
            }
            set
            {
                this.nudSportZoneHighValue.Visible = value;
            }
        }

        /// <summary>
        /// Sets the styling to be for Low/High threshold color zone
        /// </summary>
        public bool SetThresholdLayout
        {
            get
            {
                return this._thresholdLayoutSet;
            }
            set
            {
                // Applied only once; setting false afterwards does not restore the original
                // layout.
                if (!this._thresholdLayoutSet && value)
                {
                    this._thresholdLayoutSet = true;
                   this.nudSportZoneLowValue.Location = new Point(145, this.nudSportZoneLowValue.Location.Y);
                   this.nudSportZoneLowValue.Size = new Size(32, this.nudSportZoneLowValue.Size.Height);
                   this.lblSportZoneHighValue.Location = new Point(179, this.lblSportZoneHighValue.Location.Y);
                   this.lblSportZoneHighValue.Size = new Size(180, this.lblSportZoneHighValue.Size.Height);
                }
            }
        }

        /// <summary>
        /// Returns whether zone checkbox is visible; setting it always hides the checkbox
        /// </summary>
        public bool ZoneInUseVisible
        {
            get
            {
                return this.chkZoneInUse.Visible;
            }
            set
            {
                this.chkZoneInUse.Visible = false;
            }
        }

        /// <summary>
        /// Gets or sets the background color of this color selector.
        /// </summary>
        public override Color BackColor
        {
            get { return base.BackColor; }
            set { base.BackColor = value; }
        }

        /// <summary>
        /// Returns/sets the value indicating whether zone name is enabled or not. 
        /// </summary>
        public bool ZoneNameEnabled
        {
            get
            {
                return this.txtName.Enabled;
            }
            set
            {
                this.txtName.Enabled = value;
            }
        }

        /// <summary>
        /// Returns/sets the value indicating whether zone lowvalue numeric is enabled or not. 
        /// </summary>
        public bool ZoneLowValueEnabled
        {
            get
            {
                return this.nudSportZoneLowValue.Enabled;
            }
            set
            {
                this.nudSportZoneLowValue.Enabled = value;
            }
        }

        /// <summary>
        /// Returns/sets the value indicating whether zone highvalue numeric is enabled or not. 
        /// </summary>
        public bool ZoneHighValueEnabled
        {
            get
            {
                return this.nudSportZoneHighValue.Enabled;
            }
            set
            {
                this.nudSportZoneHighValue.Enabled = value;
            }
        }
        /// <summary>
        /// Returns/sets the value indicating whether zone highvlue textbox is enabled or not
        /// </summary>
        public bool ZoneHighValueLabelEnabled
        {
            get
            {
                return this.lblSportZoneHighValue.Enabled;
            }
            set
            {
                this.lblSportZoneHighValue.Enabled = value;
            }
        }

        /// <summary>
        /// Returns/sets the value indicating whether zone color selection button is enabled or not. 
        /// </summary>
        public bool ZoneColorSelectEnabled
        {
            get
            {
                return this.btnColor.Enabled;
            }
            set
            {
                this.btnColor.Enabled = value;
            }
        }

        private int UpperLimitMax
        {
            get
            {
                return this._upperLimitMax;
            }
            set
            {
                this._upperLimitMax = value;
            }
        }

        /// <summary>
        /// Gets or sets sport zone low Heart Rate value
        /// </summary>
        [Description("Sport Zone low Heart Rate _value")]
        [Category("Sport Zone")]
        public int SportZoneLowValue
        {
            get
            {
                return this._sportZoneLowValue;
            }
            set
            {
                this._sportZoneLowValue = value;
                // Setting Value can raise LowValueChanged unless _inInit or disableZoneInUseEvents
                // is set.
                this.nudSportZoneLowValue.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets sport zone minimum low Heart Rate value
        /// </summary>
        [Description("Sport Zone minimum low Heart Rate _value")]
        [Category("Sport Zone")]
        public int SportZoneLowValueMin
        {
            get
            {
                return (int)this.nudSportZoneLowValue.Minimum;
            }
            set
            {
                this.nudSportZoneLowValue.Minimum = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the zone is threshold or not
        /// </summary>
        [Description("Sport Zone is UpperThreshold or LowerThreshold _isThrSportZone")]
        [Category("Sport Zone")]
        public bool IsThreshold
        {
            get
            {
                return this._isThrSportZone;
            }
            set
            {
                this._isThrSportZone = value;
                // Threshold zones hide the name box, since SportZoneNameEnabled also changes its
                // visibility.
                this.SportZoneNameEnabled = !this._isThrSportZone;
            }
        }

        /// <summary>
        /// Gets or sets sport zone maximum low Heart Rate value
        /// </summary>
        [Description("Sport Zone maximum low Heart Rate _value")]
        [Category("Sport Zone")]
        public int SportZoneLowValueMax
        {
            get
            {
                return (int)this.nudSportZoneLowValue.Maximum;
            }
            set
            {
                this.nudSportZoneLowValue.Maximum = value;
            }
            
        }

        /// <summary>
        /// Gets or sets sport zone high Heart Rate value
        /// </summary>
        [Description("Sport Zone high Heart Rate _value")]
        [Category("Sport Zone")]
        public int SportZoneHighValue
        {
            get
            {
                return this._sportZoneHighValue;
            }
            set
            {
                // Accepted range is 0..UpperLimitMax inclusive; UpperLimitMax is 100 unless ReInit
                // has set another value.
                if (value < 0 || value > UpperLimitMax)
                {
                    throw new ArgumentException("Invalid high Heart Rate _value");
                }

                _sportZoneHighValue = value;

                if (!_isThrSportZone)
                {
                    // Non-threshold zones keep low below high, e.g. value 85 gives label "- 85%"
                    // and low maximum 84; value 0 gives low maximum 0, so low and high can both be
                    // 0.
                    this.lblSportZoneHighValue.Text = "- " + value.ToString() + "%";
                    // Maximum is raised before Value so the new value fits the high numeric's
                    // range.
                    this.nudSportZoneHighValue.Maximum = UpperLimitMax;
                    this.nudSportZoneHighValue.Value = value;
                    if (value == 0) {
                        nudSportZoneLowValue.Maximum = 0;
                    }
                    else
                        nudSportZoneLowValue.Maximum = value - 1;
                }
            }
        }
        /// <summary>
        /// Gets or sets the value indicating whether sport zone high value is enabled or not
        /// </summary>
        [Category("Sport Zone")]
        [DefaultValue("true")]
        [Description("Enable/disable sport zone high limit value")]
        public bool HighLimitEnabled
        {
            get
            {
                return this.lblSportZoneHighValue.Enabled;
            }
            set
            {
                this.lblSportZoneHighValue.Enabled = value;
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether sport zone high value is visible or not
        /// </summary>
        [DefaultValue("true")]
        [Category("Sport Zone")]
        [Description("Show/hide sport zone high limit value")]
        public bool HighLimitVisible
        {
            get
            {
                return this.lblSportZoneHighValue.Visible;
            }
            set
            {
                this.lblSportZoneHighValue.Visible = value;
            }
        }

        /// <summary>
        /// Gets or sets the value with which to fix the text of the HighLimit label
        /// </summary>
        [DefaultValue("")]
        [Category("Sport Zone")]
        [Description("Get/set sport zone high limit text")]
        public string HighLimitLabelText
        {
            get
            {
                return lblSportZoneHighValue.Text;
            }
            set
            {
                // "%i" marks where the low numeric sits inside the label text. E.g. "below %i bpm"
                // splits into "below" and "bpm", the numeric is placed after "below", and spaces
                // are padded in so "bpm" follows it.
                if (value.Contains("%i"))
                {
                    // Captured before the numeric is moved, so the label takes over the numeric's
                    // old X.
                    int currentLabelXLocation = nudSportZoneLowValue.Location.X;
                    int replaceIndex = value.IndexOf("%i");
                    string before = value.Substring(0, replaceIndex);
                    string after = value.Substring(replaceIndex + "%i".Length);

                    while (before.EndsWith(" "))
                        before = before.Remove(before.Length - 1, 1);
                    while (after.StartsWith(" "))
                        after = after.Remove(0, 1);

                    //Insert left label
                    int leftHandLabelSizeX = TextRenderer.MeasureText(before, lblSportZoneHighValue.Font).Width;
                    // Widened by the distance the label moves left, so its right edge stays put.
                    // E.g. label at 179 with width 180 and numeric at 145 gives X 145, width 214,
                    // right edge still 359.
                    lblSportZoneHighValue.Size = new Size(lblSportZoneHighValue.Size.Width + lblSportZoneHighValue.Location.X - nudSportZoneLowValue.Location.X, lblSportZoneHighValue.Size.Height);
                    lblSportZoneHighValue.Location = new Point(currentLabelXLocation, lblSportZoneHighValue.Location.Y);

                    //Insert NUD
                    nudSportZoneLowValue.Location = new Point(currentLabelXLocation + leftHandLabelSizeX - 2, nudSportZoneLowValue.Location.Y);

                    //Add space to fit NUD between
                    while (TextRenderer.MeasureText(before, lblSportZoneHighValue.Font).Width < leftHandLabelSizeX + nudSportZoneLowValue.Size.Width)
                    {
                        before += " ";
                    }

                    //Insert right label
                    before += " ";
                    before += after;
                    lblSportZoneHighValue.Text = before;
                }
                else
                {
                    lblSportZoneHighValue.Text = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether sport zone low value is enabled or not
        /// </summary>
        [Category("Sport Zone")]
        [DefaultValue("true")]
        [Description("Enable/disable sport zone low limit value")]
        public bool LowLimitEnabled
        {
            get
            {
                return this.nudSportZoneLowValue.Enabled;
            }
            set
            {
                this.nudSportZoneLowValue.Enabled = value;
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether sport zone low value is visible or not
        /// </summary>
        [Category("Sport Zone")]
        [DefaultValue("true")]
        [Description("Show/hide sport zone high limit value")]
        public bool LowLimitVisible
        {
            get
            {
                return this.nudSportZoneLowValue.Visible;
            }
            set
            {
                this.nudSportZoneLowValue.Visible = value;
            }
        }

        /// <summary>
        /// Gets / sets the colors user has clicked
        /// </summary>
        public List<Int32> Colors
        {
            get
            {
                return this._colors;
            }
            private set
            {
                this._colors = value;
            }
        }

        /// <summary>
        /// Gets or sets sport zone color
        /// </summary>
        [Description("Sport Zone color")]
        [Category("Sport Zone")]
        public Color SportZoneColor
        {
            get
            {
                return this._color;
            }
            set
            {
                this._color= value;
                this.btnColor.BackColor = value;
            }
        }

        /// <summary>
        /// Gets or sets sport zone name
        /// </summary>
        [Description("Sport Zone name")]
        [Category("Sport Zone")]
        public String SportZoneName
        {
            get
            {
                return this.txtName.Text;
            }
            set
            {
                this.txtName.Text = value;
            }
        }

        /// <summary>
        /// Gets or sets sport zone name enabled
        /// </summary>
        [Description("Sport Zone name enabled")]
        [Category("Sport Zone")]
        public bool SportZoneNameEnabled
        {
            get
            {
                return txtName.Enabled;
            }
            set
            {
                // Enabled and Visible change together, and only when Enabled actually differs.
                if (this.txtName.Enabled != value)
                {
                    this.txtName.Enabled = value;
                    this.txtName.Visible = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets tooltip text
        /// </summary>
        public string TooltipText
        {
            get
            {
                return this._tooltipText;
            }
            set
            {
                this._tooltipText = value;

                // Re-applies the tooltip only when it is enabled; otherwise the text is kept for a
                // later enable.
                if (this.EnableTooltip)
                {
                    this.EnableTooltip = true;
                }
            }
        }

        /// <summary>
        /// G/Sets boolean field whether the tooltip is enabled or not
        /// </summary>
        public bool EnableTooltip
        {
            get
            {
                return this._tooltipEnabled;
            }
            set
            {
                this._tooltipEnabled = value;

                if (this._tooltipEnabled)
                {
                    this._sportZoneNameToolTip.SetToolTip(this.txtName, this.TooltipText);
                }
                else
                {
                    // Only txtName gets a tooltip from this ToolTip, so RemoveAll clears just that
                    // one.
                    this._sportZoneNameToolTip.RemoveAll();
                }
            }
        }

        #endregion

        /// <summary>
        /// Handles the TextChanged event of the txtName control
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        private void txtName_TextChanged(object sender, EventArgs e)
        {
            TextBox tb = sender as TextBox;

            if (tb == null)
            {
                return;
            }

            // NameChanged is raised only for a valid name, so hosts never hear about a rejected
            // empty name.
            if (this.ValidateText())
            {
                tb.BackColor = SystemColors.Window;

                if (this.NameChanged != null)
                {
                    this.NameChanged(this, e);
                }
            }
            else
            {
                tb.BackColor = Color.Red;
            }
        }

        /// <summary>
        /// Validates the text
        /// </summary>
        /// <returns>True, if text is valid; otherwise false</returns>
        private bool ValidateText()
        {
            string input = this.txtName.Text.Trim();

            // Clear old error
            this.errorProviderTextBoxes.SetError(this.txtName, string.Empty);

            // Empty names are rejected only after ReInit; an empty or newly initialised zone
            // accepts them.
            if (!this._isEmpty)
            {
                if (string.IsNullOrEmpty(input))
                {
                    this.errorProviderTextBoxes.SetError(this.txtName, GalaxyControlsStrings.str_check_sport_zones_names);
                    this.txtName.BackColor = this.SPORT_ZONE_TEXT_DEFAULT_BACK_COLOR;
                    
                    return false;
                }
            }

            // Also reached for empty zones, clearing any earlier error marking.
            this.errorProviderTextBoxes.SetError(this.txtName, string.Empty);
            this.txtName.BackColor = SystemColors.Window;

            return true;
        }

        /// <summary>
        /// Handles the Validating event of the txtName control
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Cancel event arguments</param>
        private void txtName_Validating(object sender, CancelEventArgs e)
        {
            TextBox tb = sender as TextBox;

            if (tb == null)
            {
                return;
            }

            if (this.ValidateText())
            {
                e.Cancel = false;
            }
            else
            {
                // To cancel the event as well as to keep focus on the invalid textbox
                e.Cancel = true;
            }           
        }

        /// <summary>
        /// Handles the ValueChanged event of the SportZoneHighValueRangeNumericUpDown control
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data</param>
        private void nudSportZoneHighValue_ValueChanged(object sender, NumericUpDownEventArgs e)
        {
            // Unlike the low value, this is not gated by _inInit, so ReInit can raise
            // HighValueChanged through the SportZoneHighValue setter.
            if (HighValueChanged != null)
            {
                IntegerValueEventArgs eventArgs = new IntegerValueEventArgs(e.OldValue, e.NewValue);
                HighValueChanged(this, eventArgs);
            }
        }


        /// <summary>
        /// Handles the CheckedChanged event of the chkbxZoneInUse control
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data</param>
        private void chkZoneInUse_CheckedChanged(object sender, EventArgs e)
        {
            // Changes made by the ZoneInUse setter neither update the tooltip nor reach
            // InUseChecked.
            if (disableZoneInUseEvents)
            {
                return;
            }
            // The tooltip describes the next action: a checked box offers disabling, an unchecked
            // box offers enabling.
            checkBoxToolTip.SetToolTip(chkZoneInUse, chkZoneInUse.Checked ? ToolTipDisableSportZone : ToolTipEnableSportZone);

            if (this.InUseChecked != null)
            {
                InUseChecked(this, e);
            }
        }

        /// <summary>
        /// Event receiver for the click event of the color select button. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnColor_Click(object sender, EventArgs e)
        {
            ColorDialog.AllowFullOpen = true;
            // Seeds the custom colours with the current zone colour in Win32 form.
            ColorDialog.CustomColors = new int[] {ColorTranslator.ToWin32(SportZoneColor)};

            // With an external dialog, Colors is rebuilt from that dialog's custom colours right
            // after seeding; with the built-in dialog the seed is replaced by the remembered
            // Colors.
            if (!ReferenceEquals(ColorDialog,colorDialog))
            {
                Colors.Clear();
                Colors.AddRange(ColorDialog.CustomColors);
            }
            else
            {
                ColorDialog.CustomColors = Colors.ToArray();
            }

            ColorDialog.Color = SportZoneColor;

            if (ColorDialog.ShowDialog() == DialogResult.OK)
            {
                // Colors is replaced with a new list rather than filled in place, so a list
                // reference taken earlier will not see these colours.
                var colors= new List<Int32>();
                for (var i = 0; i < ColorDialog.CustomColors.Length; i++)
                {
                    colors.Add(ColorDialog.CustomColors[i]);
                }
                Colors = colors;
                SportZoneColor = ColorDialog.Color;

                // Repaints before hosts are told, so the new colour is already shown when
                // ColorChanged runs.
                Refresh();

                if (ColorChanged != null)
                {
                    ColorChanged(this, e);
                }
            }
        }
        #endregion Event Handlers

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components holds the tooltips, the error provider and the skinned controls created
            // with it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SportZone));
            this.lblSportZoneHighValue = new System.Windows.Forms.Label();
            this._sportZoneNameToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.txtName = new System.Windows.Forms.TextBox();
            this.errorProviderTextBoxes = new System.Windows.Forms.ErrorProvider(this.components);
            this.colorDialog = new System.Windows.Forms.ColorDialog();
            this.checkBoxToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.btnColor = new ColorSelectButton();
            this.chkZoneInUse = new SkinnedCheckBox(this.components);
            this.nudSportZoneHighValue = new SkinnedNumericUpDown(this.components);
            this.nudSportZoneLowValue = new SkinnedNumericUpDown(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderTextBoxes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudSportZoneHighValue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudSportZoneLowValue)).BeginInit();
            this.SuspendLayout();
            // 
            // lblSportZoneHighValue
            // 
            this.lblSportZoneHighValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.lblSportZoneHighValue.Location = new System.Drawing.Point(202, 0);
            this.lblSportZoneHighValue.Name = "lblSportZoneHighValue";
            this.lblSportZoneHighValue.Size = new System.Drawing.Size(69, 23);
            this.lblSportZoneHighValue.TabIndex = 2;
            this.lblSportZoneHighValue.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtName
            // 
            this.txtName.Location = new System.Drawing.Point(29, 2);
            this.txtName.MaxLength = 20;
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(110, 20);
            this.txtName.TabIndex = 0;
            this.txtName.TextChanged += new System.EventHandler(this.txtName_TextChanged);
            this.txtName.Validating += new System.ComponentModel.CancelEventHandler(this.txtName_Validating);
            // 
            // errorProviderTextBoxes
            // 
            this.errorProviderTextBoxes.ContainerControl = this;
            // 
            // btnColor
            // 
            this.btnColor.Location = new System.Drawing.Point(0, 0);
            this.btnColor.Name = "btnColor";
            this.btnColor.Size = new System.Drawing.Size(24, 23);
            this.btnColor.TabIndex = 4;
            this.btnColor.UseVisualStyleBackColor = true;
            this.btnColor.Click += new System.EventHandler(this.btnColor_Click);
            // 
            // chkZoneInUse
            // 
            this.chkZoneInUse.AutoSize = true;
            this.chkZoneInUse.Location = new System.Drawing.Point(270, 5);
            this.chkZoneInUse.Name = "chkZoneInUse";
            this.chkZoneInUse.Size = new System.Drawing.Size(15, 14);
            this.chkZoneInUse.TabIndex = 3;
            this.checkBoxToolTip.SetToolTip(this.chkZoneInUse, "Uncheck to disable zone.");
            this.chkZoneInUse.UseVisualStyleBackColor = true;
            this.chkZoneInUse.CheckedChanged += new System.EventHandler(this.chkZoneInUse_CheckedChanged);
            // 
            // nudSportZoneHighValue
            // 
            this.nudSportZoneHighValue.AllowDecimalValue = false;
            this.nudSportZoneHighValue.BackColor = System.Drawing.Color.Transparent;
            this.nudSportZoneHighValue.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("nudSportZoneHighValue.BackgroundImage")));
            this.nudSportZoneHighValue.Decimals = 0;
            this.nudSportZoneHighValue.Increment = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudSportZoneHighValue.Location = new System.Drawing.Point(202, 0);
            this.nudSportZoneHighValue.Maximum = new decimal(new int[] {
            130,
            0,
            0,
            0});
            this.nudSportZoneHighValue.MeasureUnits = "";
            this.nudSportZoneHighValue.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.nudSportZoneHighValue.Name = "nudSportZoneHighValue";
            this.nudSportZoneHighValue.Size = new System.Drawing.Size(56, 24);
            this.nudSportZoneHighValue.TabIndex = 2;
            this.nudSportZoneHighValue.Value = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.nudSportZoneHighValue.Visible = false;
            this.nudSportZoneHighValue.VisibleUnitLabel = false;
            this.nudSportZoneHighValue.ValueChanged += new System.EventHandler<NumericUpDownEventArgs>(this.nudSportZoneHighValue_ValueChanged);
            // 
            // nudSportZoneLowValue
            // 
            this.nudSportZoneLowValue.AllowDecimalValue = false;
            this.nudSportZoneLowValue.BackColor = System.Drawing.Color.Transparent;
            this.nudSportZoneLowValue.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("nudSportZoneLowValue.BackgroundImage")));
            this.nudSportZoneLowValue.Decimals = 0;
            this.nudSportZoneLowValue.Increment = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudSportZoneLowValue.Location = new System.Drawing.Point(145, 0);
            this.nudSportZoneLowValue.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.nudSportZoneLowValue.MeasureUnits = "";
            this.nudSportZoneLowValue.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.nudSportZoneLowValue.Name = "nudSportZoneLowValue";
            this.nudSportZoneLowValue.Size = new System.Drawing.Size(56, 24);
            this.nudSportZoneLowValue.TabIndex = 1;
            this.nudSportZoneLowValue.Value = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.nudSportZoneLowValue.VisibleUnitLabel = false;
            this.nudSportZoneLowValue.ValueChanged += new System.EventHandler<NumericUpDownEventArgs>(this.nudSportZoneLowValue_ValueChanged);
            // 
            // SportZone
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.btnColor);
            this.Controls.Add(this.chkZoneInUse);
            this.Controls.Add(this.nudSportZoneHighValue);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.nudSportZoneLowValue);
            this.Controls.Add(this.lblSportZoneHighValue);
            this.DoubleBuffered = true;
            this.Name = "SportZone";
            this.Size = new System.Drawing.Size(292, 23);
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderTextBoxes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudSportZoneHighValue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudSportZoneLowValue)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
