using Belvara.Core.Api.Templating;

namespace Belvara.Core.Api.Scripting;

/// <summary>
/// Script API for the script context that works with invoker specifics.
/// </summary>
public interface IInvokerScriptApi
{
    /// <summary>
    /// Parse a json string to a script representation.
    /// </summary>
    /// <param name="json">The json.</param>
    /// <returns>A script representation.</returns>
    object ParseJsonToScriptItem(string json);

    /// <summary>
    /// Creates a script object from the <paramref name="values"/> dictionary.
    /// </summary>
    /// <param name="values">A string keyed dictionary.</param>
    /// <returns>A script object.</returns>
    object CreateScriptObject<TKey, TValue>(IReadOnlyDictionary<TKey, TValue> values) where TKey : notnull;

    /// <summary>
    /// Creates a script representation of a byte array.
    /// </summary>
    /// <param name="array">The byte array.</param>
    /// <returns>A object.</returns>
    object CreateScriptByteArray(byte[] array);

    /// <summary>
    /// Adds a new API (e.g. <see cref="IScriptApiDescriptor"/>) to the context.
    /// </summary>
    /// <param name="api">The script API.</param>
    void AddApi(object api);

    /// <summary>
    /// Invokes the callbacks.
    /// </summary>
    /// <typeparam name="T">The callback type.</typeparam>
    /// <param name="holder">The callback holder.</param>
    /// <param name="ctx">A callback type depended context.</param>
    /// <returns>A task.</returns>
    Task InvokeCallbacks<T>(ScriptCallbackHolder<T> holder, T ctx);
}

/// <summary>
/// Provide and make available invoker specific scripting API in the script context.
/// </summary>
public interface IScriptApiDescriptor : Typings.ITypeDescriptor
{
    /// <summary>
    /// The script namespace.
    /// </summary>
    string ScriptNamespace { get; }
}
