/*
 * Shows a running calorie count as a number drawn right-aligned beside one of eleven indicator
 * images, painting both itself rather than through its child controls. Callers set KcalValue,
 * freeze the display with SetFreezeControl or reset it with Init. Each stores state and then runs
 * UpdateControl on the UI thread, which picks the text and image and invalidates. OnPaint then
 * draws them and logs when the count reaches a new thousand.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Renridor.CardioGX.Engine.Diagnostics;

namespace Renridor.CardioGX.UI.Controls
{
    public partial class KcalTotalView : UserControl
    {
        Font kcalValueFont = new Font("Microsoft Sans Serif", 19, FontStyle.Bold);
        Brush kcalValueBrush = new SolidBrush(Color.Black);
        /// <summary>
        /// Last whole-thousands count logged by DrawKcalValue. It starts at 0 and Init does not
        /// reset it.
        /// </summary>
        decimal prevkcalDivided = 0;
        private String kcalString = "";
        private int kcalValue = 0;

        private UpdateControlDelegate updateControlDelegate;

        /// <summary>
        /// While freezeKcal is set, UpdateControl shows freezeValue and the full indicator instead
        /// of kcalValue.
        /// </summary>
        private bool freezeKcal = false;
        private long freezeValue = -1L;
        
        // this array holds all the different calorie indicator images
        #region calorieIndicator
        Bitmap[] calorieIndicator = new Bitmap[]
        { 
            Properties.Resources.calorie_indicator_0,
            Properties.Resources.calorie_indicator_1,
            Properties.Resources.calorie_indicator_2,
            Properties.Resources.calorie_indicator_3,
            Properties.Resources.calorie_indicator_4,
            Properties.Resources.calorie_indicator_5,
            Properties.Resources.calorie_indicator_6,
            Properties.Resources.calorie_indicator_7,
            Properties.Resources.calorie_indicator_8,
            Properties.Resources.calorie_indicator_9,
            Properties.Resources.calorie_indicator_10
        };
        #endregion

        public KcalTotalView()
        {
            InitializeComponent();

            // The unit text depends on the thread culture at construction: "Cal" only for en-US,
            // "kcal" for any other culture.
            this.lblKcalUnit.Text = System.Threading.Thread.CurrentThread.CurrentCulture.Name == "en-US" ? "Cal" : "kcal";

            updateControlDelegate = UpdateControl;

            // Both children stay hidden because OnPaint draws their image and text itself. They
            // only hold the values and the layout positions.
            lblKcalValue.Visible = false;

            picKcalImage.Visible = false;
        }

        [System.ComponentModel.DesignOnly(true)]
        [Localizable(true)]
        public string KCalString
        {
            get
            {
                return kcalString;
            }
            set
            {
                kcalString = value;
            }
        }

        public int KcalValue
        {
            get
            {
                return kcalValue;
            }
            set
            {
                kcalValue = value;
                // Invoke is synchronous, so the setter returns only after the UI thread has
                // updated the display.
                if (this.InvokeRequired)
                {
                    this.Invoke(updateControlDelegate);
                    return;
                }
                UpdateControl();
            }
        }

        public void SetFreezeControl(bool freezeKcal, long freezeValue)
        {
            this.freezeKcal = freezeKcal;
            this.freezeValue = freezeValue;

            if (this.InvokeRequired)
            {
                this.Invoke(updateControlDelegate);
                return;
            }
            UpdateControl();
        }

        public void Init() 
        {
            kcalValue = 0;
            freezeKcal = false;
            freezeValue = -1L;

            if (this.InvokeRequired)
            {
                this.Invoke(updateControlDelegate);
                return;
            }
            UpdateControl();
        }


        private delegate void UpdateControlDelegate();

        private void UpdateControl()
        {
            lblKcalValue.Text = kcalValue.ToString();

            // This is the fractional part of the count in thousands, since (int)kcalValue / 1000
            // is integer division. For 2345 it is 2.345 - 2 = 0.345, and image becomes (int)3.45 =
            // 3. For non-negative counts image is 0 to 9, so indicator 10 appears only through the
            // freeze branch.
            double dec = (double)kcalValue / 1000 - (int)kcalValue / 1000;
            int image = (int)(dec * 10.0f);

            if (freezeKcal)
            {
                picKcalImage.Image = Properties.Resources.calorie_indicator_10;
                lblKcalValue.Text = freezeValue.ToString();
            }
            else
            {
                lblKcalValue.Text = kcalValue.ToString();
                
                if (calorieIndicator.Length > 0)
                {
                    picKcalImage.Image = calorieIndicator[image];
                }
            }
            Invalidate();
        }

        private void DrawKcalValue(PaintEventArgs e)
        {

            float x = 0;
            // discover the length of the number string
            float len = e.Graphics.MeasureString(lblKcalValue.Text, kcalValueFont).Width;

            // Right-aligns the number. With Width 120 and a 50-pixel string, x is 70; a string
            // wider than the control starts at 0.
            x = len >= Width ? 0 : Width - len;

            const int REAL_CALORIE_LIMIT = 1000;
            // KcalValue / REAL_CALORIE_LIMIT is integer division, so kcalDivided is already whole
            // thousands and always equals its rounded value. The log therefore fires whenever the
            // thousands count differs from the last one logged, for example once at 1000 and again
            // at 2000, and only when a repaint happens.
            decimal kcalDivided = decimal.Round(KcalValue / REAL_CALORIE_LIMIT, 1);
            int roundedKcalDivided = (int)decimal.Round(kcalDivided);
            if ((prevkcalDivided != kcalDivided) && (kcalDivided == roundedKcalDivided))
            { 
                LogWriter.AddMessage("bonus kcalView.KcalValue=" + KcalValue);
                prevkcalDivided = kcalDivided;
            }
            
            e.Graphics.DrawString(lblKcalValue.Text, kcalValueFont, kcalValueBrush, x, lblKcalValue.Location.Y);
            
        }

        private void DrawCalorieBonusImage(PaintEventArgs e)
        {
            if (picKcalImage.Image == null)
            {
                return;
            }

            int imgSize = picKcalImage.Image.Width;
            // Draws the image as a square of its own width, centred vertically: Height 60 with a
            // 40-pixel image gives yPos 10.
            int yPos =Height/2 - imgSize/ 2;

            e.Graphics.DrawImage(picKcalImage.Image, picKcalImage.Location.X, yPos, imgSize, imgSize);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Base painting runs first so the background lies under the indicator, and the number
            // is drawn last so it sits on top.
            base.OnPaint(e);

            DrawCalorieBonusImage(e);
            DrawKcalValue(e);
        }

    }
}
