// Stand-in for Prism.Maui: Prism.Events, an event aggregator with one event instance per type and weakly held subscribers.
using System.Reflection;

namespace Prism.Events;

public interface IEventAggregator
{
    TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
}

public class EventAggregator : IEventAggregator
{
    private readonly Dictionary<Type, EventBase> _events = new();

    public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
    {
        lock (_events)
        {
            if (!_events.TryGetValue(typeof(TEventType), out var e)) _events[typeof(TEventType)] = e = new TEventType();
            return (TEventType)e;
        }
    }
}

/// <summary>
/// Keeps each subscriber's target by weak reference, so a view model that is gone no longer receives
/// events; subscribers run on the publisher's thread.
/// </summary>
public abstract class EventBase
{
    private readonly List<(WeakReference Target, MethodInfo Method, Delegate Static)> _subscribers = new();

    protected void Add(Delegate action)
    {
        lock (_subscribers)
            _subscribers.Add(action.Target == null
                ? (null, null, action)
                : (new WeakReference(action.Target), action.Method, null));
    }

    protected List<TDelegate> Live<TDelegate>() where TDelegate : Delegate
    {
        lock (_subscribers)
        {
            var live = new List<TDelegate>();
            for (var i = _subscribers.Count - 1; i >= 0; i--)
            {
                var (target, method, action) = _subscribers[i];
                if (action != null)
                {
                    live.Insert(0, (TDelegate)action);
                    continue;
                }
                var alive = target.Target;
                if (alive == null) _subscribers.RemoveAt(i);
                else live.Insert(0, (TDelegate)Delegate.CreateDelegate(typeof(TDelegate), alive, method));
            }
            return live;
        }
    }
}

public class PubSubEvent : EventBase
{
    /// <summary>
    /// Returns nothing in this stub, and there is no Unsubscribe or thread option, unlike Prism,
    /// whose Subscribe returns a SubscriptionToken.
    /// </summary>
    public void Subscribe(Action action) => Add(action);

    public void Publish()
    {
        foreach (var action in Live<Action>()) action();
    }
}

public class PubSubEvent<TPayload> : EventBase
{
    /// <summary>
    /// Likewise gives no SubscriptionToken and takes no filter, unlike Prism.
    /// </summary>
    public void Subscribe(Action<TPayload> action) => Add(action);

    public void Publish(TPayload payload)
    {
        foreach (var action in Live<Action<TPayload>>()) action(payload);
    }
}
