using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Renridor.CardioGX.Engine
{
    /// <summary>
    /// Class is used to implement Event pattern. This pattern allow make easier management
    /// of Event invokation. Its main advantage - verification of control component lifetime.
    /// Each external object (component) should subscribe on some Event using "+" operator:
    /// 
    ///    instance.MyEvent += m_control; // verification: m_control implements IComponent
    ///    instance.MyEvent += (object sender, EventArgs e) => {...}; // no verification
    ///    instance.MyEvent += OnMyEventFunction; // no verification
    ///    
    /// Generic Event class provides a posibility of instance lifetime managing. For example,
    /// if some subscribers are destroyed or its "target" are null, they will be removed from
    /// invokation automatically. So application which uses such pattern will be much safe.
    /// 
    /// Every event may have own properties "Enabled" and "Visible" which will be applied for 
    /// all subscribers. 'Enabled' property will be false if all subscribers are removed - see
    /// 'DisableOnEmpty' for details. So the Enabled property managing will be straight-through.
    /// </summary>
    /// <typeparam name="T">
    /// Type of arguments which event handlers should properly implement. MyEventArgs class
    /// based on System.EventArgs usually used as this type.
    /// </typeparam>
    public class Event<T> where T : EventArgs
    {
        /// <summary>
        /// Default value for "Enabled" property.
        /// </summary>
        private const bool defEnabled = true;
        
        /// <summary>
        /// Default value for "Visible" property.
        /// </summary>
        private const bool defVisible = true;

        /// <summary>
        /// Default value for "DisableOnEmpty" property.
        /// </summary>
        private const bool defDisableOnEmpty = true;

        /// <summary>
        /// Event constructor with default values of all properties ('true').
        /// </summary>
        public Event() : this(true, true, true)
        {
        }
        
        /// <summary>
        /// Event constructor with full list of parameters
        /// </summary>
        /// <param name="enabled">
        /// Initial value of "Enabled" property. Default value is 'true'.
        /// </param>
        /// <param name="visible">
        /// Initial value of "Visible" property. Default value is 'true'.
        /// </param>
        /// <param name="disableOnEmpty">
        /// Initial value of "DisableOnEmpty" property. Default value is 'true'.
        /// </param>
        public Event(bool enabled, bool visible, bool disableOnEmpty)
        {
            // The initial values are only stored. Subscribers receive them when they are added
            // with "+".
            _enabled = enabled;
            _visible = visible;
            _disableOnEmpty = disableOnEmpty;
        }
        
        /// <summary>
        /// Object for locking
        /// </summary>
        private object _syncRoot = new object();

        /// <summary>
        /// Event "Enabled" property
        /// </summary>
        private bool _enabled;

        /// <summary>
        /// Event "Visible" property
        /// </summary>
        private bool _visible;

        /// <summary>
        /// Event "DisableOnEmpty" property
        /// </summary>
        private bool _disableOnEmpty;

        /// <summary>
        /// List of handlers, added to event using "+=" operator
        /// </summary>
        private List<EventHandler<T>> _handlers = new List<EventHandler<T>>();
        
        /// <summary>
        /// List of subscribers, added to event using "+" operator
        /// </summary>
        private List<object> _subscribers = new List<object>();

        /// <summary>
        /// Event "Enabled" property. After changing this property all subscribers will have the
        /// equal value. When all subscribers are removed and DisableOnEmpty property equal to 'true',
        /// "Enabled" property value will be 'false' on last subscriber removing. If DisableOnEmpty
        /// equal to 'false', "Enabled" property will have its last value even if it is set to 'true'.
        /// 
        /// Property is thread-safetied.
        /// </summary>
        public bool Enabled 
        {
            get
            {
                lock (_syncRoot)
                {
                    return _enabled;
                }
            }
            set
            {
                lock (_syncRoot)
                {
                    _enabled = value;
                    // With DisableOnEmpty set, subscribers show Enabled only while at least one
                    // handler exists, even though _enabled itself stays true.
                    foreach (var subscriber in _subscribers)
                    {
                        SetObjectProperty(subscriber, "Enabled", 
                            (DisableOnEmpty ? (_enabled && _handlers.Count > 0) : _enabled));
                    }
                }
            }
        }

        /// <summary>
        /// Event "Visible" property. After changing this property all subscribers will have the
        /// equal value.
        /// 
        /// Property is thread-safetied.
        /// </summary>
        public bool Visible 
        {
            get 
            {
                lock (_syncRoot)
                {
                    return _visible;
                }
            }
            set
            {
                lock (_syncRoot)
                {
                    _visible = value;
                    foreach (var subscriber in _subscribers)
                    {
                        SetObjectProperty(subscriber, "Visible", _visible);
                    }
                }
            }
        }

        /// <summary>
        /// Determines a way of property 'Enabled' managing. See 'Eanbled' property
        /// for details.
        /// 
        /// Property is thread-safetied.
        /// </summary>
        public bool DisableOnEmpty 
        {
            get
            {
                lock (_syncRoot)
                {
                    return _disableOnEmpty;
                }
            }
            set
            {
                lock (_syncRoot)
                {
                    _disableOnEmpty = value;
                    // Re-assigning each property to itself pushes the values to all subscribers
                    // again under the new rule. The lock is re-entrant on the same thread, so the
                    // nested locks do not deadlock.
                    Enabled = Enabled;
                    Visible = Visible;
                }
            }
        }

        /// <summary>
        /// Read-only property returns current count of handlers.
        /// 
        /// Property is thread-safetied.
        /// </summary>
        public int CountHandlers
        {
            get
            {
                lock (_syncRoot)
                {
                    return _handlers.Count;
                }
            }
        }

        /// <summary>
        /// Read-only property returns current count of subscribers.
        /// 
        /// Property is thread-safetied.
        /// </summary>
        public int CountSubscribers
        {
            get
            {
                lock (_syncRoot)
                {
                    return _subscribers.Count;
                }
            }
        }

        /// <summary>
        /// Event invokation, according to Enabled.
        /// 
        /// Method is thread-safetied.
        /// </summary>
        /// <param name="sender">
        /// Object, invoking an event.
        /// </param>
        /// <param name="e">
        /// Parameter with type T, inherited from EventArgs class. Parameter may contains
        /// any data for sending to event handlers.
        /// </param>
        public void Invoke(object sender, T e)
        {
            lock (_syncRoot)
            {
                // Handlers run while the lock is held, so a handler that waits on another thread
                // that touches this event can deadlock.
                Invoke(sender, e, false);
            }
        }

        /// <summary>
        /// Asynchronous event invokation, according to Enabled. 
        /// 
        /// Method is thread-safetied.
        /// </summary>
        /// <param name="sender">
        /// Object, invoking an event.
        /// </param>
        /// <param name="e">
        /// Parameter with type T, inherited from EventArgs class. Parameter may contains
        /// any data for sending to event handlers.
        /// </param>
        public void InvokeAsync(object sender, T e)
        {
            lock (_syncRoot)
            {
                // Only the dispatch happens inside the lock. Handlers then run on thread-pool
                // threads, and their exceptions and results are never collected.
                Invoke(sender, e, true);
            }
        }

        /// <summary>
        /// Internal class operator overload. Allow add new handler to event using "+="
        /// operator, simmilar to classic event managing.
        /// 
        /// Method is thread-safetied.
        /// </summary>
        /// <param name="e">Class instance with type of Event.</param>
        /// <param name="handler">Added event handler.</param>
        /// <returns>Resulted instance of the class with type of Event.</returns>
        public static Event<T> operator +(Event<T> e, EventHandler<T> handler)
        {
            lock (e._syncRoot)
            {
                // Duplicates are ignored, so adding the same delegate twice still invokes it only
                // once.
                if (handler != null && !e._handlers.Contains(handler))
                {
                    e._handlers.Add(handler);
                    // Adding the first handler can turn subscribers from disabled to enabled under
                    // DisableOnEmpty.
                    e.Enabled = e.Enabled;
                    e.Visible = e.Visible;
                }
                return e;
            }
        }

        /// <summary>
        /// Internal class operator overload. Allow remove handler from event using "-="
        /// operator, simmilar to classic event managing.
        /// 
        /// Method is thread-safetied.
        /// </summary>
        /// <param name="e">Class instance with type of Event.</param>
        /// <param name="handler">Removed event handler.</param>
        /// <returns>Resulted instance of the class with type of Event.</returns>
        public static Event<T> operator -(Event<T> e, EventHandler<T> handler)
        {
            lock (e._syncRoot)
            {
                if (handler != null && e._handlers.Contains(handler))
                {
                    e._handlers.Remove(handler);
                    e.Enabled = e.Enabled;
                    e.Visible = e.Visible;
                }
                return e;
            }
        }

        /// <summary>
        /// Internal class operator overload. Allow add new subscriber to event using "+"
        /// operator, which is uncommon for classic event managing.
        /// 
        /// Method is thread-safetied.
        /// </summary>
        /// <param name="e">Class instance with type of Event.</param>
        /// <param name="subscriber">Added event subscriber.</param>
        /// <returns>Resulted instance of the class with type of Event.</returns>
        public static Event<T> operator +(Event<T> e, object subscriber)
        {
            lock (e._syncRoot)
            {
                if (subscriber != null && !e._subscribers.Contains(subscriber))
                {
                    e._subscribers.Add(subscriber);
                    // A new subscriber immediately receives the current Enabled and Visible state,
                    // through reflection and only if it has such properties.
                    e.SetObjectProperty(subscriber, "Enabled", 
                        (e.DisableOnEmpty ? (e.Enabled && e._handlers.Count > 0) : e.Enabled));
                    e.SetObjectProperty(subscriber, "Visible", e.Visible);
                }
                return e;
            }
        }

        /// <summary>
        /// Internal class operator overload. Allow remove subscriber from event using "-"
        /// operator, which is uncommon for classic event managing.
        /// 
        /// Method is thread-safetied.
        /// </summary>
        /// <param name="e">Class instance with type of Event.</param>
        /// <param name="subscriber">Removed event subscriber.</param>
        /// <returns>Resulted instance of the class with type of Event.</returns>
        public static Event<T> operator -(Event<T> e, object subscriber)
        {
            lock (e._syncRoot)
            {
                if (subscriber != null)
                {
                    List<EventHandler<T>> removeList = new List<EventHandler<T>>();
                    // Removing a subscriber also removes every handler whose target is that
                    // object, such as its instance methods.
                    foreach (EventHandler<T> handler in e._handlers)
                    {
                        if (handler.Target == subscriber)
                        {
                            removeList.Add(handler);
                        }
                    }
                    foreach (EventHandler<T> handler in removeList)
                    {
                        e._handlers.Remove(handler);
                    }
                    // This runs before the subscriber is removed, so the departing object also
                    // receives the recalculated Enabled value.
                    e.Enabled = e.Enabled;
                    if (e._subscribers.Contains(subscriber))
                    {
                        e._subscribers.Remove(subscriber);
                    }
                }
                return e;
            }
        }

        /// <summary>
        /// Removes all subscribers and all handlers from an event.
        /// 
        /// Method is thread-safetied.
        /// </summary>
        public void Clear() 
        {
            // Clearing does not push Enabled or Visible to subscribers, so controls keep their
            // last state.
            ClearHandlers();
            ClearSubscribers();
        }

        /// <summary>
        /// Removes all handlers from an event.
        /// 
        /// Method is thread-safetied.
        /// </summary>
        public void ClearHandlers()
        {
            lock (_syncRoot)
            {
                _handlers.Clear();
            }
        }
        /// <summary>
        /// Removes all subscribers from an event.
        /// 
        /// Method is thread-safetied.
        /// </summary>
        public void ClearSubscribers()
        {
            lock (_syncRoot)
            {
                _subscribers.Clear();
            }
        }

        /// <summary>
        /// A private instance method to set properies for subscribers, if exist.
        /// 
        /// Method is not thread-safetied, locking should be provided by caller.
        /// </summary>
        /// <param name="obj">Subscriber (event handler instance). </param>
        /// <param name="property">Property name.</param>
        /// <param name="value">Property value.</param>
        private void SetObjectProperty(object obj, string property, bool value) 
        {
            if (obj != null && obj.GetType().GetProperty(property) != null)
            {
                // A property of the given name that is not bool, or has no setter, makes SetValue
                // throw.
                obj.GetType().GetProperty(property).SetValue(obj, value, null);
            }
        }

        /// <summary>
        /// A private instanse method to check subscribers and handlers lifetime.
        /// Such handlers and subscribers as null or with target as null will be
        /// removed from corresponding lists.
        /// 
        /// Method is thread-safetied.
        /// </summary>
        private void CheckSubscribersAndHandlers()
        {
            lock (_syncRoot)
            {
                for (int i = _handlers.Count - 1; i >= 0; i--)
                {
                    // Handlers from static methods have a null Target by design and are kept.
                    if (_handlers[i] == null || (_handlers[i].Target == null && !_handlers[i].Method.IsStatic))
                    {
                        _handlers.RemoveAt(i);
                    }
                }
                for (int i = _subscribers.Count - 1; i >= 0; i--)
                {
                    if (_subscribers[i] == null)
                    {
                        _subscribers.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// A private class method which perfoms an actual event invokation.
        /// 
        /// Method is not thread-safetied, locking should be provided by caller.
        /// </summary>
        /// <param name="sender">
        /// Object, invoking an event.
        /// </param>
        /// <param name="e">
        /// Parameter with type T, inherited from EventArgs class. Parameter may contains
        /// any data for sending to event handlers.
        /// </param>
        /// <param name="async">
        /// Determines a way of invokation: asynchronous or not.
        /// </param>
        private void Invoke(object sender, T e, bool async)
        {
            // Nothing is invoked while Enabled is false; handlers are pruned only at invocation
            // time.
            if (Enabled)
            {
                CheckSubscribersAndHandlers();
                // A snapshot of the list, so a handler that subscribes or unsubscribes during
                // invocation does not disturb the loop.
                var copy = _handlers.ToArray();
                if (async)
                {
                    foreach (EventHandler<T> handler in copy)
                    {
                        if (handler != null)
                        {
                            // Delegate BeginInvoke works only on .NET Framework; EndInvoke is
                            // never called.
                            handler.BeginInvoke(sender, e, null, null);
                        }
                    }
                } 
                else
                {
                    foreach (EventHandler<T> handler in copy)
                    {
                        if (handler != null)
                        {
                            handler.Invoke(sender, e);
                        }
                    }
                }
            }
        }
    }
}
