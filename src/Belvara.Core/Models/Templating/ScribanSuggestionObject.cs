/*
 * Scriban script object that records documentation for each member added through its helpers, so
 * BuildDocumentation can return that member's entry or fall back to Docs.
 */
using Belvara.Core.Extensions;
using Scriban.Runtime;

namespace Belvara.Core.Models.Templating;

internal class ScribanSuggestionObject : ScriptObject, IBelvaraScribanObject
{
    private readonly Dictionary<string, string?> _docsByMemberName = new();

    internal ScribanSuggestionObject()
    {
    }

    /// <summary>
    /// Imported members get no docs entry, so lookups for them fall back to Docs.
    /// </summary>
    internal ScribanSuggestionObject(IScriptObject obj)
    {
        this.Import(obj);
    }

    public string? Details { get; internal init; }

    public bool Deprecated => false;

    public bool Hidden { get; init; }

    internal string? Docs { get; init; }

    public string? BuildDocumentation(string parentName, string name)
    {
        // A member stored with null docs also falls back to Docs, since ?? treats it like a
        // missing key; parentName is unused.
        return this._docsByMemberName.GetValueOrDefault(name) ?? this.Docs;
    }

    internal void SetReadOnlyValue(string name, object value, string? docs)
    {
        this.SetValue(name, value, readOnly: true);
        this._docsByMemberName[name] = docs;
    }

    internal void SetFunctionWithInjectedService<TService, T>(string name, Func<TService, T> f, string? docs)
        where TService : class
    {
        this.SetFunctionWithInjectedService(name, f);
        this._docsByMemberName[name] = docs;
    }
}
