using System;

namespace Renridor.CardioGX.Engine
{
    /// <summary>
    /// Synchronizable object interface
    /// </summary>
    public interface ISynchronizable
    {
        /// <summary>
        /// Gets the sync root.
        /// </summary>
        /// <value>The sync root.</value>
        Object SyncRoot { get; }
    }
}
