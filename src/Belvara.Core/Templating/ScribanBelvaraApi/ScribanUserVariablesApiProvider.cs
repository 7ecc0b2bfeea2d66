/*
 * Exposes the user's variables to templates as one object keyed by variable name, with each value
 * converted by JsonScriptObjectReader.Read. The object is rebuilt in full at construction and on
 * every VariablesChanged. It is replaced rather than edited, so an empty variable set yields an
 * object with only its details and docs.
 */
using System.Text.Json;
using Belvara.Core.Models.Templating;
using Belvara.Core.Resources;
using Belvara.Core.UserVariables;
using Scriban.Runtime;

namespace Belvara.Core.Templating.ScribanBelvaraApi;

public sealed class ScribanUserVariablesApiProvider : IScribanApiProvider, IDisposable
{
    private readonly VariableState _variableState;

    public ScribanUserVariablesApiProvider(VariableState variableState)
    {
        _variableState = variableState;

        _variableState.VariablesChanged += OnVariablesChanged;

        UpdateScriptObject();
    }

    public event EventHandler? ScribanObjectChanged;
    public ScribanKey ScribanKey => ScribanKey.UserVariables;
    public IScriptObject ScribanObject { get; private set; } = null!;

    public void Dispose()
    {
        _variableState.VariablesChanged -= OnVariablesChanged;
    }

    private void OnVariablesChanged(object? sender, EventArgs e)
    {
        // The object is rebuilt before the event is raised, so handlers read the new object. The
        // constructor's first build raises no event.
        UpdateScriptObject();
        ScribanObjectChanged?.Invoke(this, EventArgs.Empty);
    }

    private void UpdateScriptObject()
    {
        var obj = new ScribanSuggestionObject
        {
            Details = Strings.Suggestions_Details_Sources_UserVariables,
            Docs = Strings.Suggestions_Docs_UserVariables
        };

        foreach (var (key, value) in _variableState.GetAll())
        {
            obj.SetValue(key, JsonScriptObjectReader.Read(value), true);
        }

        ScribanObject = obj;
    }
}
