using System;
using System.Collections.Generic;

namespace Renridor.CardioGX.Engine.Hardware
{
    /// <summary>
    /// This interface represents a task queue
    /// </summary>
    public interface ITaskQueue: IDisposable
    {
        /// <summary>
        /// Tasks run in the order they are enqueued; a batch is added as a sequence so that its
        /// order is kept.
        /// </summary>
        void Enqueue(Task task);
        void Enqueue(IEnumerable<Task> tasks);
        /// <summary>
        /// Should be created by loaded task as callback function so that possible
        /// tasks that are currently in queue are not executed.
        /// </summary>
        void SuccessHandler(object sender, EventArgs e);
        /// <summary>
        /// Should be created by loaded task as callback function so that possible
        /// tasks that are currently in queue are not executed.
        /// </summary>
        void FailedHandler(object sender, EventArgs e);
        /// <summary>
        /// Gets or sets a value indicating whether [filtered].
        /// </summary>
        /// <value><c>true</c> if [filtered]; otherwise, <c>false</c>.</value>
        bool Filtered { get; set; }
        /// <summary>
        /// Gets or sets the base station get status timestamp.
        /// </summary>
        /// <value>The base station get status timestamp.</value>
        DateTime BaseStationGetStatusTimestamp { get; set; }
    }
}
