/*
 * Base for the results of asynchronous operations: a subclass calls Complete once its work ends,
 * which records the outcome, wakes any waiter and runs the callback, while the static End blocks
 * until then and rethrows any stored exception.
 */
using System;
using System.Threading;

namespace Renridor.Team2.Communication {
	public abstract class AsyncResult : IAsyncResult {
		AsyncCallback callback;
		object state;
		bool completed_synchronously;
		bool done;
		Exception exc;
		bool end_called;
		ManualResetEvent handle;
		object locker = new object ();

		protected AsyncResult (AsyncCallback callback, object state)
		{
			this.callback = callback;
			this.state = state;
		}

		public object AsyncState {
			get { return state; }
		}

		public WaitHandle AsyncWaitHandle {
			get {
				// The handle is created only on first request, and starts signaled if the
				// operation has already finished, so a late waiter does not block.
				lock (locker) {
					if (handle == null)
						handle = new ManualResetEvent (done);
				}

				return handle;
			}
		}

		public bool CompletedSynchronously {
			get { return completed_synchronously; }
		}

		public bool IsCompleted {
			get {
				lock (locker) {
					return done;
				}
			}
		}

		object SyncRoot {
			get { return locker; }
		}

		protected void Complete (bool completedSynchronously)
		{
			Complete (completedSynchronously, null);
		}

		protected void Complete (bool completedSynchronously, Exception exception)
		{
			// The handle check shares a lock with the handle's lazy creation, so a handle created
			// at the same moment is either signaled here or starts out signaled.
			lock (locker) {
				completed_synchronously = completedSynchronously;
				exc = exception;
				done = true;
				if (handle != null)
					handle.Set ();
			}

			// The callback runs outside the lock, and any exception it throws is swallowed.
			if (callback != null)
				try { this.callback (this); } catch { }
		}

		protected static TAsyncResult End<TAsyncResult> (IAsyncResult result)
			where TAsyncResult : AsyncResult
		{
			if (result == null)
				throw new ArgumentNullException ("result");

			var self = result as TAsyncResult;
			if (self == null)
				throw new ArgumentException ("Invalid async result");

			// End may be called only once per result.
			if (self.end_called)
				throw new InvalidOperationException ("Async object already ended");

			self.end_called = true;

			if (!self.done)
				self.AsyncWaitHandle.WaitOne ();

			if (self.handle != null)
				self.handle.Close ();

			if (self.exc != null)
				throw self.exc;

			return self;
		}
	}
}
