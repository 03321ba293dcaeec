using System;
using System.Threading;

namespace Renridor.CardioGX.Engine
{
    /// <summary>
    /// Lets one engine library instance run on the machine at a time, through a named system-wide
    /// lock. A semaphore of one is used rather than a mutex, because the instance may be released
    /// on another thread than the one that entered it.
    /// </summary>
    internal class SingleLibraryInstanceMutexHelper
    {
        private const string NAME = "Global\\Renridor.CardioGX.Engine.SingleInstance";

        private static readonly SingleLibraryInstanceMutexHelper _instance = new SingleLibraryInstanceMutexHelper();
        private readonly object _syncRoot = new object();
        private Semaphore _semaphore;
        private bool _entered;

        internal static SingleLibraryInstanceMutexHelper Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// True when this process holds the lock, already or now.
        /// </summary>
        internal bool TryToEnter()
        {
            lock (_syncRoot)
            {
                if (!_entered)
                {
                    if (_semaphore == null)
                        _semaphore = new Semaphore(1, 1, NAME);
                    _entered = _semaphore.WaitOne(0);
                }
                return _entered;
            }
        }

        internal void Release()
        {
            lock (_syncRoot)
            {
                if (_entered)
                {
                    _semaphore.Release();
                    _entered = false;
                }
            }
        }
    }
}
