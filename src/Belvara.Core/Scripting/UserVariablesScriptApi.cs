using Belvara.Common.XmlDocs;
using Belvara.Core.Api.Scripting;
using Belvara.Core.Invoker;
using Belvara.Core.UserVariables;
using System;
using System.Collections.Generic;

namespace Belvara.Core.Scripting;

/// <summary>
/// Lower-case member names are the names scripts call, for example `set`, `get`, `has`, `keys` and
/// `delete` on this API's namespace.
/// </summary>
[BuildXmlDocs]
public class UserVariablesScriptApi
{
    private readonly VariableState _variableState;
    private readonly ScriptRunner _scriptRunner;

    internal UserVariablesScriptApi(VariableState variableState, OperationScriptRunner scriptRunner)
    {
        this._variableState = variableState;
        this._scriptRunner = scriptRunner;
    }

    /// <summary>
    /// Sets the value (object or JSON serializable item, like an array) of a variable.
    /// </summary>
    /// <param name="key">The key to be set.</param>
    /// <param name="value">The value of the variable.</param>
    public void set(string key, object? value)
    {
        this.CheckKeyNotNull(key);

        // Values are stored as JSON, so only JSON-serializable data survives between scripts;
        // functions and host objects do not keep their identity.
        var json = this._scriptRunner.SerializeScriptItemToJsonElement(value!);
        this._variableState.Set(key, json);
    }

    /// <summary>
    /// Gets the value from a variable.
    /// </summary>
    /// <returns>The value of the variable as a JavaScript object.</returns>
    /// <param name="key">The key to get.</param>
    public dynamic? get(string key)
    {
        this.CheckKeyNotNull(key);

        // A missing variable returns null. Each call parses the stored JSON again, so the caller
        // gets a new object every time, and changing it does not change the stored variable.
        return this._variableState.Get(key) is { } json
            ? this._scriptRunner.ParseJsonToScriptItem(json)
            : null;
    }

    /// <summary>
    /// Checks if the user variable set.
    /// </summary>
    /// <returns>True if the variable is set, false otherwise.</returns>
    /// <param name="key">The key to check if it is set.</param>
    public bool has(string key)
    {
        this.CheckKeyNotNull(key);

        return this._variableState.Contains(key);
    }

    /// <summary>
    /// Gets all user variables.
    /// </summary>
    /// <returns>An enumerable of keys within the user variables.</returns>
    public IEnumerable<string> keys() => this._variableState.GetAll().Keys;

    /// <summary>
    /// Deletes a variable with a given key.
    /// </summary>
    /// <param name="key">The key to delete.</param>
    public void delete(string key)
    {
        this.CheckKeyNotNull(key);

        this._variableState.Remove(key);
    }

    /// <summary>
    /// Scripts can pass null even though the parameter is declared non-nullable, so this check runs
    /// explicitly before any state access.
    /// </summary>
    private void CheckKeyNotNull(string key)
    {
        if (key == null)
        {
            throw new ArgumentNullException(nameof(key), "The key of the variable may not be null.");
        }
    }
}
