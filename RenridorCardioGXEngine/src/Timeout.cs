using System;
using System.Threading;

namespace Renridor.CardioGX.Engine
{
	public class Timeout
	{
		public int Interval
		{
			get
			{
				return _timeout;
			}
			set
			{
				// Takes effect only at the next Continue(). A running timer keeps its old due
				// time.
				_timeout = value;
			}
		}

		private System.Threading.Timer _timer;
		private System.EventHandler<EventArgs> _timeoutCallback;
		private int _timeout;
		private bool _loop;
		private bool _disposed;
		private readonly object _sync = new object();

		public Timeout( int timeout, System.EventHandler<EventArgs> timeoutCallback, bool loop )
		{
			_timeout = timeout;
			_timeoutCallback = timeoutCallback;
			_loop = loop;

			// A period of 0 makes the timer fire once. Repeating is done by creating a new timer
			// in Continue.
			_timer = new System.Threading.Timer( TimeoutCallbackHandler, null, _timeout, 0 );
		}

		public Timeout( int timeout, System.EventHandler<EventArgs> timeoutCallback ) : this( timeout, timeoutCallback, false ) { }

		/// <summary>
		/// Continues timeout to be processed
		/// </summary>
		public void Continue() { Continue( _timeout ); }

		/// <summary>
		/// Continues timeout to be processed
		/// </summary>
		/// <param name="timeout">Milliseconds to wait next timeout</param>
		public void Continue( int timeout )
		{
			// Replacing the timer cancels any pending tick. The new value also becomes the one
			// used by later Continue() calls. After Dispose no new timer is made.
			lock( _sync )
			{
				if( _disposed )
					return;

				_timer.Dispose();

				_timeout = timeout;
			
				_timer = new System.Threading.Timer( TimeoutCallbackHandler, null, _timeout, 0 );
			}
		}

		/// <summary>
		/// Stops further timeouts
		/// </summary>
		public void Dispose()
		{
			lock( _sync )
			{
				_disposed = true;
				if( _timer != null )
				{
					_timer.Dispose();
				}
			}
		}

		private void TimeoutCallbackHandler( object state )
		{
			// The next tick is scheduled before the callback runs, so with looping on, a slow
			// callback can overlap the next one. The callback receives null EventArgs.
			if( !_loop )
				Dispose();
			else
				Continue();

			if( _timeoutCallback != null )
				_timeoutCallback( this, null );
		}
	}
}
