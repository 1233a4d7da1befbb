// Stand-in for Jalmenex.General, the IDE maker's shared library: domain events raised by models
// and handled by whoever registered for them around a change.
using System;
using System.Collections.Generic;

namespace Jalmenex.General
{
    public abstract class DomainEvent
    {
    }

    public static class DomainEvents
    {
        [ThreadStatic]
        private static List<Delegate> _handlers;

        public static IDisposable RegisterHandler<T>(Action<T> handler) where T : DomainEvent
        {
            if (_handlers == null)
            {
                _handlers = new List<Delegate>();
            }

            _handlers.Add(handler);
            return new Registration(handler);
        }

        public static void Raise<T>(T domainEvent) where T : DomainEvent
        {
            RaiseWithDeferredCreation(() => domainEvent);
        }

        /// <summary>
        /// Creates the event only when someone handles it.
        /// </summary>
        public static void RaiseWithDeferredCreation<T>(Func<T> createEvent) where T : DomainEvent
        {
            if (_handlers == null)
            {
                return;
            }

            var handlers = _handlers.FindAll(h => h is Action<T>);
            if (handlers.Count == 0)
            {
                return;
            }

            var domainEvent = createEvent();
            foreach (Action<T> handler in handlers)
            {
                handler(domainEvent);
            }
        }

        private sealed class Registration : IDisposable
        {
            private Delegate _handler;

            public Registration(Delegate handler)
            {
                _handler = handler;
            }

            public void Dispose()
            {
                if (_handler != null)
                {
                    _handlers?.Remove(_handler);
                    _handler = null;
                }
            }
        }
    }
}
