namespace Renridor.CardioGX.Engine.DAL
{
    /// <summary>
    /// This interface represents advertisement collection
    /// </summary>
    public interface IAdvertisementCollection: IStoredEntityCollection<IAdvertisement>
    {
        /// <summary>
        /// Creates new IAdvertisement and adds it to the session. 
        /// </summary>
        /// <returns>IAdvertisement</returns>
        IAdvertisement AddAdvertisement();

        /// <summary>
        /// Creates new IAdvertisement with a provided path and adds it to the session. 
        /// </summary>
        /// <param name="path">Advertisement path to set</param>
        /// <returns>IAdvertisement</returns>
        IAdvertisement AddAdvertisement(string path);

        /// <summary>
        /// Creates new IAdvertisement for the session
        /// </summary>
        /// <returns>IAdvertisement</returns>
        IAdvertisement CreateAdvertisement();

        /// <summary>
        /// Creates new IAdvertisement with a provided id. Use
        /// for loading only
        /// </summary>
        /// <param name="advertisementId">Advertisement id to set</param>
        /// <returns>IAdvertisement</returns>
        IAdvertisement CreateAdvertisement( int advertisementId );

        /// <summary>
        /// Creates new IAdvertisement with a provided path for a session. 
        /// </summary>
        /// <param name="path">Advertisement path to set</param>
        /// <returns>IAdvertisement</returns>
        IAdvertisement CreateAdvertisement(string path);
    }
}
