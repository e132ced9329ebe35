using System.Collections.Generic;
using Zalvazo.Interfaces;

namespace Zalvazo.ProfileEvents
{
    /// <summary>
    /// One event channel: keeps the registered handlers and calls each of them on a broadcast.
    /// </summary>
    public class Notify<TArgument> : INotify<TArgument>
    {
        private readonly List<Handler<TArgument>> m_handlers = new List<Handler<TArgument>>();

        public void Register(Handler<TArgument> handler)
        {
            lock (m_handlers)
                m_handlers.Add(handler);
        }

        public void Unregister(Handler<TArgument> handler)
        {
            lock (m_handlers)
                m_handlers.Remove(handler);
        }

        /// <summary>
        /// Calls the handlers registered when the broadcast starts, so a handler may unregister
        /// itself while it runs.
        /// </summary>
        public void Broadcast(TArgument argument)
        {
            Handler<TArgument>[] handlers;
            lock (m_handlers)
                handlers = m_handlers.ToArray();
            foreach (Handler<TArgument> handler in handlers)
                handler(argument);
        }
    }
}
