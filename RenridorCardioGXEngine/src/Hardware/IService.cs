using System;

namespace Renridor.CardioGX.Engine.Hardware
{
    /// <summary>
    /// This object acts as an adapter between CardioGX and
    /// team2.
    /// </summary>
    public interface IService: IDisposable
    {
        /// <summary>
        /// Connects this instance.
        /// </summary>
        void Connect();

        /// <summary>
        /// Disconnects this instance.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Starts this instance.
        /// </summary>
        void Start();

        /// <summary>
        /// Stops this instance.
        /// </summary>
        void Stop();

        /// <summary>
        /// Gets a value indicating whether queue is started.
        /// </summary>
        bool Started { get; }

        /// <summary>
        /// Gets the task queue, which was created by hardware info factory should not be used 
        /// so that function execution order is not broken
        /// </summary>
        ITaskQueue Queue { get; }
    }
}
