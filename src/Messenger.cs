using System;
using System.Collections.Generic;

/// <summary>
/// Messenger (no arguments).
/// Manages a list of event IDs and their associated event delegates for passing information between objects regardless of scene.
/// </summary>
public static class Messenger
{
    /// <summary>
    /// The collection of event IDs and their associated delegates
    /// </summary>
    private static Dictionary<string, Delegate> eventTable = MessengerInternal.eventTable;

    /// <summary>
    /// Adds a delegate to the specified message
    /// </summary>
    /// <param name="eventType">Message ID</param>
    /// <param name="handler">Target delegate</param>
    public static void AddListener(string eventType, Callback handler)
    {
        MessengerInternal.OnListenerAdding(eventType, handler);
        // The dictionary indexer throws KeyNotFoundException for a missing key, so this line
        // relies on the table holding eventType after OnListenerAdding. The explicit cast throws
        // InvalidCastException if the id holds a delegate of another signature. Adding to a null
        // entry yields just the handler.
        eventTable[eventType] = (Callback)eventTable[eventType] + handler;
    }

    /// <summary>
    /// Removes a delegate from the specified message
    /// </summary>
    /// <param name="eventType">Message ID</param>
    /// <param name="handler">Target delegate</param>
    public static void RemoveListener(string eventType, Callback handler)
    {
        MessengerInternal.OnListenerRemoving(eventType, handler);
        // An unknown id is skipped here rather than read.
        if (eventTable.ContainsKey(eventType))
        {
            // Removing the last handler leaves null as the value. Removing a handler that was
            // never added leaves the chain unchanged.
            eventTable[eventType] = (Callback)eventTable[eventType] - handler;
            MessengerInternal.OnListenerRemoved(eventType);
        }
    }

    /// <summary>
    /// Broadcasts an event by ID
    /// </summary>
    /// <param name="eventType">Message ID</param>
    public static void Broadcast(string eventType)
    {
        Broadcast(eventType, MessengerInternal.DEFAULT_MODE);
    }
    
    /// <summary>
    /// Broadcasts an event by ID, on a specific BroadcastMode
    /// </summary>
    /// <param name="eventType">Message ID</param>
    /// <param name="mode">BroadcastMode to broadcast in</param>
    public static void Broadcast(string eventType, MessengerMode mode)
    {
        MessengerInternal.OnBroadcasting(eventType, mode);
        Delegate @delegate;
        // With no entry for the id, broadcasting does nothing unless the mode requires a listener.
        if (eventTable.TryGetValue(eventType, out @delegate))
        {
            // as returns null both for a stored null and for a delegate of another type, so either
            // case reaches the throw below.
            Callback callback = @delegate as Callback;
            if (callback != null)
            {
                // Handlers run in the order they were added; an exception in one stops the ones
                // after it.
                callback();
            }
            else
            {
                throw MessengerInternal.CreateBroadcastSignatureException(eventType);
            }
        }  
    }
}


/// <summary>
/// Messenger (with flexible arguments).
/// Manages a list of event IDs and their associated event delegates for passing information between objects regardless of scene.
/// </summary>
/// <remarks>The type parameter T is the type of the one argument</remarks>
public static class Messenger<T>
{
    /// <summary>
    /// The collection of event IDs and their associated delegates
    /// </summary>
    private static Dictionary<string, Delegate> eventTable = MessengerInternal.eventTable;

    /// <summary>
    /// Adds a delegate to the specified message
    /// </summary>
    /// <param name="eventType">Message ID</param>
    /// <param name="handler">Target delegate</param>
    public static void AddListener(string eventType, Callback<T> handler)
    {
        MessengerInternal.OnListenerAdding(eventType, handler);
        // Each closed type such as Messenger<int> gets its own static eventTable field. All of
        // them refer to the same MessengerInternal table, so one id must keep one signature across
        // every variant.
        eventTable[eventType] = (Callback<T>)eventTable[eventType] + handler;
    }

    /// <summary>
    /// Removes a delegate from the specified message
    /// </summary>
    /// <param name="eventType">Message ID</param>
    /// <param name="handler">Target delegate</param>
    public static void RemoveListener(string eventType, Callback<T> handler)
    {
        MessengerInternal.OnListenerRemoving(eventType, handler);
        // This variant reads the entry without a ContainsKey check, so an unknown eventType throws
        // KeyNotFoundException here.
        eventTable[eventType] = (Callback<T>)eventTable[eventType] - handler;
        MessengerInternal.OnListenerRemoved(eventType); 
    }

    /// <summary>
    /// Broadcasts an event by ID, with the specific argument
    /// </summary>
    /// <param name="eventType">Message ID</param>
    /// <param name="arg1">One of the values passed to targets</param>
    public static void Broadcast(string eventType, T arg1)
    {
        Broadcast(eventType, arg1, MessengerInternal.DEFAULT_MODE); 
    }
    
    /// <summary>
    /// Broadcasts an event by ID, with the specific argument, on a specific BroadcastMode
    /// </summary>
    /// <param name="eventType">Message ID</param>
    /// <param name="arg1">One of the values passed to targets</param>
    /// <param name="mode">BroadcastMode to broadcast in</param>
    public static void Broadcast(string eventType, T arg1, MessengerMode mode)
    {
        MessengerInternal.OnBroadcasting(eventType, mode);
        Delegate @delegate;
        if (eventTable.TryGetValue(eventType, out @delegate))
        {
            // The stored delegate must be exactly Callback<T> for this T; a listener added under
            // another type argument makes this throw.
            Callback<T> callback = @delegate as Callback<T>;
            if (callback != null)
            {
                callback(arg1);
            }
            else
            {
                throw MessengerInternal.CreateBroadcastSignatureException(eventType);
            }
        } 
    }
}

/// <summary>
/// Messenger (with flexible arguments).
/// Manages a list of event IDs and their associated event delegates for passing information between objects regardless of scene.
/// </summary>
/// <remarks>The type parameters T, U are the types of the two arguments</remarks>
public static class Messenger<T, U>
{
    /// <summary>
    /// The collection of event IDs and their associated delegates
    /// </summary>
    private static Dictionary<string, Delegate> eventTable = MessengerInternal.eventTable;

    /// <summary>
    /// Adds a delegate to the specified message
    /// </summary>
    /// <param name="eventType">Message ID</param>
    /// <param name="handler">Target delegate</param>
    public static void AddListener(string eventType, Callback<T, U> handler)
    {
        MessengerInternal.OnListenerAdding(eventType, handler);
        eventTable[eventType] = (Callback<T, U>)eventTable[eventType] + handler;
    }

    /// <summary>
    /// Removes a delegate from the specified message
    /// </summary>
    /// <param name="eventType">Message ID</param>
    /// <param name="handler">Target delegate</param>
    public static void RemoveListener(string eventType, Callback<T, U> handler)
    {
        // The key is checked before OnListenerRemoving runs, so an unknown id never reaches it.
        if (eventTable.ContainsKey(eventType))
        {
            MessengerInternal.OnListenerRemoving(eventType, handler);
            eventTable[eventType] = (Callback<T, U>)eventTable[eventType] - handler;
            MessengerInternal.OnListenerRemoved(eventType);
        }
    }

    /// <summary>
    /// Broadcasts an event by ID, with the specific arguments
    /// </summary>
    /// <param name="eventType">Message ID</param>
    /// <param name="arg1">Argument 1</param>
    /// <param name="arg2">Argument 2</param>
    public static void Broadcast(string eventType, T arg1, U arg2)
    {
        Broadcast(eventType, arg1, arg2, MessengerInternal.DEFAULT_MODE);
    }
    
    /// <summary>
    /// Broadcasts an event by ID, with the specific arguments, on a specific BroadcastMode
    /// </summary>
    /// <param name="eventType">Message ID</param>
    /// <param name="arg1">Argument 1</param>
    /// <param name="arg2">Argument 2</param>
    /// <param name="mode">BroadcastMode to broadcast in</param>
    public static void Broadcast(string eventType, T arg1, U arg2, MessengerMode mode)
    {
        MessengerInternal.OnBroadcasting(eventType, mode);
        Delegate @delegate;
        if (eventTable.TryGetValue(eventType, out @delegate))
        {
            Callback<T, U> callback = @delegate as Callback<T, U>;
            if (callback != null)
            {
                callback(arg1, arg2);
            }
            else
            {
                throw MessengerInternal.CreateBroadcastSignatureException(eventType);
            }
        }  
    }
}

/// <summary>
/// Messenger (with flexible arguments).
/// Manages a list of event IDs and their associated event delegates for passing information between objects regardless of scene.
/// </summary>
/// <remarks>The type parameters T, U, and V are the types of the three arguments</remarks>
public static class Messenger<T, U, V>
{
    /// <summary>
    /// The collection of event IDs and their associated delegates
    /// </summary>
    private static Dictionary<string, Delegate> eventTable = MessengerInternal.eventTable;

    /// <summary>
    /// Adds a delegate to the specified message
    /// </summary>
    /// <param name="eventType">Message ID</param>
    /// <param name="handler">Target delegate</param>
    public static void AddListener(string eventType, Callback<T, U, V> handler)
    {
        MessengerInternal.OnListenerAdding(eventType, handler);
        eventTable[eventType] = (Callback<T, U, V>)eventTable[eventType] + handler;
    }

    /// <summary>
    /// Removes a delegate from the specified message
    /// </summary>
    /// <param name="eventType">Message ID</param>
    /// <param name="handler">Target delegate</param>
    public static void RemoveListener(string eventType, Callback<T, U, V> handler)
    {
        MessengerInternal.OnListenerRemoving(eventType, handler);
        // As in Messenger<T>, an unknown eventType throws KeyNotFoundException on this read.
        eventTable[eventType] = (Callback<T, U, V>)eventTable[eventType] - handler;
        MessengerInternal.OnListenerRemoved(eventType);
    }

    /// <summary>
    /// Broadcasts an event by ID, with the specific arguments
    /// </summary>
    /// <param name="eventType">Message ID</param>
    /// <param name="arg1">Argument 1</param>
    /// <param name="arg2">Argument 2</param>
    /// <param name="arg3">Argument 3</param>
    public static void Broadcast(string eventType, T arg1, U arg2, V arg3)
    {
        Broadcast(eventType, arg1, arg2, arg3, MessengerInternal.DEFAULT_MODE);
    }
    
    /// <summary>
    /// Broadcasts an event by ID, with the specific arguments, on a specific BroadcastMode
    /// </summary>
    /// <param name="eventType">Message ID</param>
    /// <param name="arg1">Argument 1</param>
    /// <param name="arg2">Argument 2</param>
    /// <param name="arg3">Argument 3</param>
    /// <param name="mode">BroadcastMode to broadcast in</param>
    public static void Broadcast(string eventType, T arg1, U arg2, V arg3, MessengerMode mode)
    {
        MessengerInternal.OnBroadcasting(eventType, mode);
        Delegate @delegate;
        if (eventTable.TryGetValue(eventType, out @delegate))
        {
            Callback<T, U, V> callback = @delegate as Callback<T, U, V>;
            if (callback != null)
            {
                callback(arg1, arg2, arg3);
            }
            else
            {
                throw MessengerInternal.CreateBroadcastSignatureException(eventType);
            }
        }  
    }
}
