using System;
using System.Collections.Generic;

/// <summary>
/// The one message table shared by Messenger and every Messenger&lt;T...&gt;, and the checks that
/// keep each message to a single listener signature.
/// </summary>
public static class MessengerInternal
{
    /// <summary>
    /// Message id to its chain of listeners. An id is present only while it has listeners, apart
    /// from the moment between OnListenerAdding and the add itself.
    /// </summary>
    public static readonly Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

    public static readonly MessengerMode DEFAULT_MODE = MessengerMode.DONT_REQUIRE_LISTENER;

    /// <summary>
    /// Makes sure the id has an entry for the add that follows, and refuses a listener whose
    /// signature differs from the ones already on that message.
    /// </summary>
    public static void OnListenerAdding(string eventType, Delegate listenerBeingAdded)
    {
        Delegate d;
        if (!eventTable.TryGetValue(eventType, out d))
        {
            eventTable.Add(eventType, null);
        }
        else if (d != null && d.GetType() != listenerBeingAdded.GetType())
        {
            throw new ListenerException(string.Format(
                "Attempting to add listener with inconsistent signature for event type {0}. Current listeners have type {1} and listener being added has type {2}",
                eventType, d.GetType().Name, listenerBeingAdded.GetType().Name));
        }
    }

    /// <summary>
    /// Refuses to remove from a message that has no listeners left, or a listener of another
    /// signature. An id that was never added is let through: the callers decide what that means.
    /// </summary>
    public static void OnListenerRemoving(string eventType, Delegate listenerBeingRemoved)
    {
        Delegate d;
        if (eventTable.TryGetValue(eventType, out d))
        {
            if (d == null)
            {
                throw new ListenerException(string.Format(
                    "Attempting to remove listener for type {0} but current listener is null.", eventType));
            }
            if (d.GetType() != listenerBeingRemoved.GetType())
            {
                throw new ListenerException(string.Format(
                    "Attempting to remove listener with inconsistent signature for event type {0}. Current listeners have type {1} and listener being removed has type {2}",
                    eventType, d.GetType().Name, listenerBeingRemoved.GetType().Name));
            }
        }
    }

    /// <summary>
    /// Drops the id once its last listener is gone, so a later listener may use another signature.
    /// </summary>
    public static void OnListenerRemoved(string eventType)
    {
        Delegate d;
        if (eventTable.TryGetValue(eventType, out d) && d == null)
        {
            eventTable.Remove(eventType);
        }
    }

    /// <summary>
    /// Raises an error when a message that requires a listener is sent with none on it.
    /// </summary>
    public static void OnBroadcasting(string eventType, MessengerMode mode)
    {
        if (mode == MessengerMode.REQUIRE_LISTENER && !eventTable.ContainsKey(eventType))
        {
            throw new BroadcastException(string.Format(
                "Broadcasting message {0} but no listener found.", eventType));
        }
    }

    public static BroadcastException CreateBroadcastSignatureException(string eventType)
    {
        return new BroadcastException(string.Format(
            "Broadcasting message {0} but listeners have a different signature than the broadcaster.", eventType));
    }

    public class BroadcastException : Exception
    {
        public BroadcastException(string msg) : base(msg)
        {
        }
    }

    public class ListenerException : Exception
    {
        public ListenerException(string msg) : base(msg)
        {
        }
    }
}
