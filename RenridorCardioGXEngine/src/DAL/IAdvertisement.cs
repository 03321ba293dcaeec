using System.IO;

namespace Renridor.CardioGX.Engine.DAL
{
    /// <summary>
    /// This interface represents advertiesement view
    /// </summary>
    public interface IAdvertisement : IStoredEntity
    {
        /// <summary>
        /// Gets the session which contains this advertisement
        /// </summary>
        /// <value>Session.</value>
        ISessionType Session { get; }

        /// <summary>
        /// Gets or sets the advertisement image path
        /// </summary>
        /// <value>The path.</value>
        string Path { get; set; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        string Name { get; }
    }
}
