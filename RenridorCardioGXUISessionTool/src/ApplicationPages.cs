namespace Renridor.CardioGX.UI.SessionTool
{
    /// <summary>
    /// The pages of the main window, in their order: each value is the page's index.
    /// </summary>
    public enum ApplicationPages
    {
        SELECT_SESSION = 0,
        EXERCISE = 1
    }
}
