using System;
using System.Collections.Generic;

namespace Belvara.Core.Api.Scripting;

/// <summary>
/// Helper, as ClearScript can handle dynamic or callbacks only for interfaces.
/// </summary>
public class ScriptCallbackHolder<T>
{
    private readonly List<Action<T>> _callbacks = new();

    /// <summary>
    /// Wraps the dynamic callback in a typed Action so that it can be stored and invoked later.
    /// </summary>
    public void AddCallback(dynamic jsCallback)
    {
        _callbacks.Add(arg => jsCallback(arg));
    }

    public void InvokeCallbacks(T arg)
    {
        // Runs callbacks in the order they were added. An exception stops the remaining ones.
        foreach (var callback in _callbacks)
        {
            callback(arg);
        }
    }
}
