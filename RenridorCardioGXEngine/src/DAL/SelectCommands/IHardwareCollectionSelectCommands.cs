namespace Renridor.CardioGX.Engine.DAL.SelectCommands
{
    /// <summary>
    /// Select command of the base-station collection.
    /// </summary>
    public interface IBaseStationCollectionSelectCommand : ISelectCommand
    {
    }

    /// <summary>
    /// Select command of the transmitter collection.
    /// </summary>
    public interface ITransmitterCollectionSelectCommand : ISelectCommand
    {
    }
}
