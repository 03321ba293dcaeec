using System;
using System.Collections.Generic;

namespace Renridor.CardioGX.Engine
{
	/// <summary>
	/// Container with abstract container implementation.
	/// Technical class for IDisposable classes, not meant to be used directly.
	/// </summary>
	public abstract class DisposableContainer : IDisposableContainer, ISynchronizable
	{
		/// <summary>
		/// Holds component list so we can dispose them later if needed.
		/// </summary>
		private List<IDisposable> _components = new List<IDisposable>();

		private object _syncRoot = new object();
		private bool _disposed;

		/// <summary>
		/// Constructor adds Disposable object to its parent disposable objects list if available.
		/// </summary>
		/// <param name="container">IDisposableContainer object that can hold disposable objects.</param>
		public DisposableContainer( IDisposableContainer container )
		{
			// With a parent, this object is registered there, so disposing the parent also
			// disposes this object.
			if( container != null )
			{
				container.Add( this );
			}
		}
		#region IDisposable Members

		/// <summary>
		/// Dispose method clears all the child objects of this disposableContainer object.
		/// </summary>
		public virtual void Dispose()
		{
			lock( SyncRoot )
			{
				// The flag makes repeated Dispose calls do nothing. Children are disposed once, in
				// the order they were added.
				if( _disposed == false )
				{
					foreach( IDisposable item in _components )
					{
						item.Dispose();
					}
				}
				_disposed = true;
			}
		}

		#endregion

		/// <summary>
		/// Add method adds item to the components list if such object does not yet exist on the list.
		/// </summary>
		/// <param name="item">Added disposable object.</param>
		public void Add( IDisposable item )
		{
			lock( SyncRoot )
			{
				// Items already present by Equals are ignored, so this container disposes an item
				// at most once.
				if( !_components.Contains( item ) )
				{
					_components.Add( item );
				}
			}
		}

		/// <summary>
		/// Returns disposable container object that contains this object.
		/// </summary>
		public IDisposableContainer Container
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// Destructor ensures that the objects is disposed even if Dispose method was not called.
		/// </summary>
		~DisposableContainer()
		{
			// No need to try to dispose twice :)
			if( !_disposed )
			{
				// Runs on the finalizer thread. Dispose takes the same lock as Add.
				Dispose();
			}
		}

		public object SyncRoot
		{
			get
			{
				return _syncRoot;
			}
		}
	}
}
