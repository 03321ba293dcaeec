namespace Renridor.CardioGX.UI.Controls
{
    /// <summary>
    /// The fonts of FontManager.GetFont(Fonts): each value is the position of its font in the list
    /// FontManager.LoadFonts builds.
    /// </summary>
    public enum Fonts : byte
    {
        SmallLabels = 1,
        t12_Bold = 2,
        TradeGothicLT_Title = 3,
        BoldMedium = 6,
        SmallGray = 8,
    }

    /// <summary>
    /// The font families FontManager loads, in the order of their files.
    /// </summary>
    public enum FontTypes : byte
    {
        Renridor_T2_7seg = 0,
        Renridor_T2_7seg_outline = 1,
        TradeGothicLT = 2,
        TradeGothicLT_Bold = 3,
    }
}
