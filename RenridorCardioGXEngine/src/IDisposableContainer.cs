using System;

namespace Renridor.CardioGX.Engine
{
    /// <summary>
    /// Container of disposable objects
    /// </summary>
    public interface IDisposableContainer : IDisposable
    {
        /// <summary>
        /// Gets the container.
        /// </summary>
        /// <value>The container.</value>
        IDisposableContainer Container { get; }

        /// <summary>
        /// Adds the specified disposable item.
        /// </summary>
        /// <param name="item">Item to add</param>
        void Add(IDisposable item);
    }
}
