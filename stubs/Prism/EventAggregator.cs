// Stand-in for Prism's event aggregator (Prism.Events), which is not served here: one event object
// per event type, whose subscribers are called in order on Publish.
using System;
using System.Collections.Generic;

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out EventBase e))
                    _events[typeof(TEventType)] = e = new TEventType();
                return (TEventType)e;
            }
        }
    }

    public abstract class EventBase
    {
    }

    /// <summary>An event without payload.</summary>
    public class PubSubEvent : EventBase
    {
        private readonly List<Action> _subscribers = new List<Action>();

        public void Subscribe(Action action) => _subscribers.Add(action);

        public void Publish()
        {
            foreach (Action action in _subscribers.ToArray())
                action();
        }
    }
}
