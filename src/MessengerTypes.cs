using System;
using UnityEngine;

/// <summary>
/// Listener signatures for zero to three arguments; a message's listeners must all share one arity
/// and argument types.
/// </summary>
public delegate void Callback();
public delegate void Callback<T>(T arg1);
public delegate void Callback<T, U>(T arg1, U arg2);
public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);

/// <summary>
/// Enum used to specify whether a listener is required for the specified message.
///
/// This refers only to broadcasts.
/// </summary>
public enum MessengerMode
{
    /// <summary>
    /// Indicates that it's okay for a message to be sent even if there are no listeners.
    /// </summary>
    DONT_REQUIRE_LISTENER,

    /// <summary>
    /// Indicates that an error should be raised if a message is sent and there are no listeners.
    /// </summary>
    REQUIRE_LISTENER,
}
