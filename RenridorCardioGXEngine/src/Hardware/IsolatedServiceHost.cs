/*
 * Runs a WCF ServiceHost inside its own AppDomain and tracks its lifecycle in a
 * CommunicationState. The constructor creates the domain and a wrapper object inside it through a
 * cross-domain proxy, and the wrapper builds the host. Open, Close and Abort forward to the
 * wrapper; Open works only from Created and Close only from Opened, while Abort runs in any state.
 * A Close that proceeds, and every Abort, unloads the domain afterwards. Constructor failures are
 * logged and rethrown, while failures in Open, Close and Abort are logged and set the state to
 * Faulted.
 */
using System;
using System.ServiceModel;
using Renridor.CardioGX.Engine.Diagnostics;

namespace Renridor.CardioGX.Engine.Hardware
{
	public class IsolatedServiceHost : IDisposable
	{
        private AppDomain appDomain = null;
        private ServiceHostWrapper _serviceHostWrapper = null;
        /// <summary>
        /// current service communication state
        /// </summary>
        private CommunicationState _state;

        /// <summary>
        /// current service communication state
        /// </summary>
        public CommunicationState State
        {
            get { return _state; }
            set { _state = value; }
        }
        

        public IsolatedServiceHost(Type serviceType)
        {
            State = CommunicationState.Faulted;

            string domainFriendlyName = "IsolatedServiceDomain";
            try
            {
                // The new domain reuses the current domain's setup information.
                appDomain = AppDomain.CreateDomain(domainFriendlyName, null, AppDomain.CurrentDomain.SetupInformation);

                string hostAssemblyFullName = System.Reflection.Assembly.GetAssembly(typeof(ServiceHostWrapper)).FullName;

                // ServiceHostWrapper derives from MarshalByRefObject, so the unwrapped object is a
                // proxy and every later call on it runs inside the new domain.
                _serviceHostWrapper = appDomain.CreateInstanceAndUnwrap(hostAssemblyFullName, typeof(ServiceHostWrapper).ToString()) as ServiceHostWrapper;

                if (_serviceHostWrapper == null)
                {
                    throw new Exception(string.Format("Exception creating instance '{0}' from appdomain '{1}'", serviceType, appDomain.FriendlyName));
                }
                _serviceHostWrapper.CreateHost(serviceType);
                State = CommunicationState.Created;
            }
            catch (Exception ex)
            {
                State = CommunicationState.Faulted;
                LogWriter.AddMessage(ex.Message);
                throw ;
            }
		}

        public void Open()
        {
            // Open does nothing unless the host is in the Created state, so opening twice or after
            // a fault has no effect.
            if (State != CommunicationState.Created)
            {
                return;
            }
            try
            {
                _serviceHostWrapper.Open();
                State = CommunicationState.Opened;
            }
            catch (Exception ex)
            {
                State = CommunicationState.Faulted;
                LogWriter.AddMessage(ex.Message);
            }
            
		}

        public void Close()
        {
            // Close does nothing unless the host is opened, and in that case the domain is not
            // unloaded either; the same holds for Dispose.
            if (State != CommunicationState.Opened)
            {
                return;
            }
            try
            {
                _serviceHostWrapper.Close();
                State = CommunicationState.Closed;
            }
            catch(Exception ex)
            {
                State = CommunicationState.Faulted;
                LogWriter.AddMessage(ex.Message);
            }
            // Unloading runs even when closing failed.
            TryToUnloadAppDomain();
        }

        /// <summary>
        /// Abort has no state check and always tries to unload the domain afterwards.
        /// </summary>
        public void Abort()
        {
            try
            {
                _serviceHostWrapper.Abort();
                State = CommunicationState.Closed;
            }
            catch (Exception ex)
            {
                State = CommunicationState.Faulted;
                LogWriter.AddMessage(ex.Message);
            }
            TryToUnloadAppDomain();
        }

        private void TryToUnloadAppDomain()
        {
            try
            {
                // Unload errors are only logged, so Close and Abort do not throw from this step.
                AppDomain.Unload(appDomain);
            }
            catch(Exception ex)
            {
                LogWriter.AddMessage(ex.Message);
            }
        }

        /// <summary>
        /// Lives in the isolated domain and owns the ServiceHost; each call logs and rethrows, so
        /// failures reach the outer class across the domain boundary.
        /// </summary>
        private class ServiceHostWrapper : MarshalByRefObject
        {
            private ServiceHost _serviceHost;

            public void CreateHost(Type serviceType)
            {
                try
                {
                    _serviceHost = new ServiceHost(serviceType);
                }
                catch (Exception ex)
                {
                    LogWriter.AddMessage(ex.Message);
                    throw;
                }
            }

            public void Open()
            {
                try
                {
                    _serviceHost.Open();
                }
                catch (Exception ex)
                {
                    LogWriter.AddMessage(ex.Message);
                    throw;
                }
            }

            public void Close()
            {
                try
                {
                    _serviceHost.Close();
                }
                catch (Exception ex)
                {
                    LogWriter.AddMessage(ex.Message);
                    throw;
                }
            }

            public void Abort()
            {
                try
                {
                    _serviceHost.Abort();
                }
                catch (Exception ex)
                {
                    LogWriter.AddMessage(ex.Message);
                    throw;
                }
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Explicit implementation, so Dispose is reachable only through IDisposable, e.g. a using
        /// block, and behaves exactly as Close.
        /// </summary>
        void IDisposable.Dispose()
        {
            Close();
        }

        #endregion
    }
}
