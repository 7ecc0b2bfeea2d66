/*
 * Keeps user variables as JSON values in a concurrent dictionary keyed by name. Set checks the key
 * and every property name nested in the value before storing. Each method that changes the
 * contents raises VariablesChanged.
 */
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Belvara.Core.UserVariables;

public partial class VariableState
{
    private readonly ConcurrentDictionary<string, JsonElement> _items = new();

    public event EventHandler<EventArgs>? VariablesChanged;

    public void Set(string key, JsonElement value)
    {
        EnsureValidKey(key);
        // Checks run before the write, so an invalid nested name such as 1x in {"a":{"1x":2}}
        // throws InvalidVariableKeyException and leaves the stored value as it was.
        EnsureValidNestedKeys(value);

        _items[key] = value;

        EmitVariablesChanged();
    }

    public JsonElement? Get(string key)
    {
        return _items.TryGetValue(key, out var value) ? value : null;
    }

    public bool Contains(string key)
    {
        return _items.ContainsKey(key);
    }

    public void Remove(string key)
    {
        _items.TryRemove(key, out _);

        // The event fires even when the key was absent.
        EmitVariablesChanged();
    }

    public void RemoveAll()
    {
        _items.Clear();

        EmitVariablesChanged();
    }

    /// <summary>
    /// Returns the live dictionary itself, not a snapshot.
    /// </summary>
    internal IReadOnlyDictionary<string, JsonElement> GetAll()
    {
        return _items;
    }

    internal void Initialize(IReadOnlyDictionary<string, JsonElement> variables)
    {
        // Loaded entries overwrite keys with the same name, and existing keys missing from
        // variables are kept.
        foreach (var (key, value) in variables)
        {
            _items[key] = value;
        }

        EmitVariablesChanged();
    }

    private void EmitVariablesChanged()
    {
        VariablesChanged?.Invoke(this, EventArgs.Empty);
    }

    private void EnsureValidNestedKeys(JsonElement element)
    {
        if (element.ValueKind == JsonValueKind.Object)
        {
            foreach (var prop in element.EnumerateObject())
            {
                EnsureValidKey(prop.Name);
                EnsureValidNestedKeys(prop.Value);
            }
        }

        if (element.ValueKind == JsonValueKind.Array)
        {
            foreach (var subElement in element.EnumerateArray())
            {
                EnsureValidNestedKeys(subElement);
            }
        }
    }

    /// <summary>
    /// A key must start with an ASCII letter and continue with word characters: user_1 matches,
    /// while 1user and the empty string do not.
    /// </summary>
    [GeneratedRegex(@"^[A-Za-z]\w*$", RegexOptions.Compiled)]
    private static partial Regex ValidVariableKeyRegex();

    private void EnsureValidKey(string key)
    {
        if (!ValidVariableKeyRegex().IsMatch(key))
        {
            throw new InvalidVariableKeyException(key);
        }
    }
}
