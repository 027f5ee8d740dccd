/*
 * Keeps a list of listener delegates for each event type string: addEventListener appends,
 * dispatchEvent calls the list for the event's EventType in insertion order, and
 * removeEventListener deletes every copy of a delegate. A type with no list is ignored on dispatch
 * and on removal.
 */
using System.Collections.Generic;

namespace FlashSubstitutes.flash.events
{
    public class FlashEventDispatcher
    {
        public delegate void Listener(FlashEvent e);

        private Dictionary<string, List<Listener>> _allListeners = new Dictionary<string, List<Listener>>();

        public void dispatchEvent(FlashEvent e)
        {
            if (!_allListeners.ContainsKey(e.EventType))
            {
                return;
            }

            var listeners = _allListeners[e.EventType];

            // Count is read again on every pass, so a listener added during dispatch runs in the
            // same dispatch.
            for (int i = 0; i < listeners.Count; i++)
            {
                var listener = listeners[i];
                listener(e);
            }
        }

        public void addEventListener(string type, Listener listener, bool useCapture = false, int priority = 0, bool useWeakReference = false)
        {
            if (!_allListeners.ContainsKey(type))
            {
                _allListeners.Add(type, new List<Listener>());
            }

            var listeners = _allListeners[type];
            // Duplicates are kept: adding the same delegate twice makes it run twice per dispatch.
            listeners.Add(listener);
        }

        public void removeEventListener(string type, Listener listener)
        {
            if (!_allListeners.ContainsKey(type))
            {
                return;
            }

            var listeners = _allListeners[type];

            while (listeners.Contains(listener))
            {
                listeners.Remove(listener);
            }
        }
    }
}
