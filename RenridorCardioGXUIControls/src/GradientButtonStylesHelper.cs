/*
 * Builds two button looks once and hands them out through one lazily created instance: a two-stop
 * gray Calendar style and a three-stop Basic style. GetStyle returns the same stored object on
 * every call, so a change made to a returned style shows up for every caller. Both styles take
 * their fonts from FontManager, so the first read of Instance also creates FontManager.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Renridor.CardioGX.UI.Controls.CommonControls;

namespace Renridor.CardioGX.UI.Controls.CommonControls
{
    public class GradientButtonStylesHelper
    {

        #region Fields
        private static GradientButtonStylesHelper instance;
        /// <summary>
        /// Calendar sits at position 0 and Basic at 1; the switch in GetStyle relies on this order.
        /// </summary>
        private List<GradientButtonStyle> listOfStyles;
        #endregion

        #region Static properties
        public static GradientButtonStylesHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GradientButtonStylesHelper();
                }
                return instance;
            }
        }
        #endregion

        #region ctor 
        private GradientButtonStylesHelper()
        {
            CreateStyles();
        }
        #endregion

        #region Private methods
        private void CreateStyles()
        {
            listOfStyles = new List<GradientButtonStyle>(2);
            listOfStyles.Add(this.CreateCalendarStyle());
            listOfStyles.Add(this.CreateBasicStyle());
        }

        private GradientButtonStyle CreateCalendarStyle()
        {
            GradientButtonStyle style = new GradientButtonStyle();
            List<Color> colors = new List<Color>(2);
            // A lighter gray then a darker gray. The disabled pair is derived from these two with
            // ControlPaint.Light, so changing them also changes the disabled look.
            colors.Add(Color.FromArgb(166, 166,166));
            colors.Add(Color.FromArgb(91, 91, 91));

            List<Color> selectColors = new List<Color>(2);
            selectColors.Add(Color.FromArgb(232, 232, 232));
            selectColors.Add(Color.FromArgb(160, 160, 160));

            List<Color> disabledColors = new List<Color>(2);
            disabledColors.Add(ControlPaint.Light(colors[0]));
            disabledColors.Add(ControlPaint.Light(colors[1]));

            style.Colors = colors;
            style.SelectColors = selectColors;
            style.DisabledColors = disabledColors;
            style.ForeColor = Color.FromArgb(52, 52, 52);
            style.SelectForeColor = Color.FromArgb(52, 52, 52);
			style.FontButton = FontManager.Instance.GetFont(Fonts.TradeGothicLT_Title);
			return style;
        }

        private GradientButtonStyle CreateBasicStyle()
        {
            GradientButtonStyle style = new GradientButtonStyle();
            List<Color> colors = new List<Color>(3);
            // The first and last stops are equal, and the selected set repeats that pattern with
            // lighter grays.
            colors.Add(Color.FromArgb(247, 247, 247));
            colors.Add(Color.FromArgb(192, 192, 192));
            colors.Add(Color.FromArgb(247, 247, 247));

            List<Color> selectColors = new List<Color>(3);
            selectColors.Add(Color.FromArgb(249, 249, 249));
            selectColors.Add(Color.FromArgb(219, 219, 219));
            selectColors.Add(Color.FromArgb(249, 249, 249));

            style.ForeColor = Color.Black;
            style.SelectForeColor = Color.Black;

            style.Colors = colors;
            style.SelectColors = selectColors;
            style.GradientDirection = GradientDirections.CenerToEdge;            
			// A font from FontManager's fixed list; which font t12_Bold yields depends on the
			// order of entries in FontManager.LoadFonts.
			style.FontButton = FontManager.Instance.GetFont(Fonts.t12_Bold);

            return style;       
        }
        #endregion

        /// <summary>
        /// Returns the shared stored style for Calendar or Basic; any other value leaves style
        /// null, so callers must handle a null result.
        /// </summary>
        public GradientButtonStyle GetStyle(GradientButtonStyles type)
        {
            GradientButtonStyle style = null;
            switch (type)
            {
                case GradientButtonStyles.Calendar:
                    style = listOfStyles[0];
                    break;
                case GradientButtonStyles.Basic:
                    style = listOfStyles[1];
                    break;

            }
            return style;
        }
    }
}
