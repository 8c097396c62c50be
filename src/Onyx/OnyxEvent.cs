/*
 * Wraps a multicast delegate so an owner can raise an event while others add or remove handlers.
 * Raise does nothing when there are no subscribers, and removing a handler that was never added
 * leaves the list unchanged. The generic form passes one value to each handler.
 */
using System;

namespace Onyx
{
    /// <summary>
    /// An event that its owner raises and that others subscribe to and leave.
    /// </summary>
    public class OnyxEvent
    {
        private Action m_handlers;

        public void Subscribe(Action handler)
        {
            // Adding the same handler twice makes it run twice per Raise.
            m_handlers += handler;
        }

        public void UnsubscribeSafe(Action handler)
        {
            m_handlers -= handler;
        }

        /// <summary>
        /// Lets callers write e -= handler: it unsubscribes and returns the same event instance.
        /// </summary>
        public static OnyxEvent operator -(OnyxEvent e, Action handler)
        {
            e.UnsubscribeSafe(handler);
            return e;
        }

        public void Raise()
        {
            if (m_handlers != null)
            {
                m_handlers();
            }
        }
    }

    public class OnyxEvent<T>
    {
        private Action<T> m_handlers;

        public void Subscribe(Action<T> handler)
        {
            m_handlers += handler;
        }

        public void Unsubscribe(Action<T> handler)
        {
            m_handlers -= handler;
        }

        public void UnsubscribeSafe(Action<T> handler)
        {
            m_handlers -= handler;
        }

        public void Raise(T value)
        {
            if (m_handlers != null)
            {
                m_handlers(value);
            }
        }
    }
}
