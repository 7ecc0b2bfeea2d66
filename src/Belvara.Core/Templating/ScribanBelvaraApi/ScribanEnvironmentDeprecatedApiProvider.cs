/*
 * Exposes the active environment's merged content to Scriban templates under the deprecated
 * direct-access key. The object is built once at construction. It is rebuilt whenever the active
 * project, the environment list or the active environment changes. ScribanObjectChanged is raised
 * after every build. Dispose detaches the three handlers.
 */
using Belvara.Core.Environments;
using Belvara.Core.Models.Templating;
using Belvara.Core.Projects;
using Scriban.Runtime;

namespace Belvara.Core.Templating.ScribanBelvaraApi;

public sealed class ScribanEnvironmentDeprecatedApiProvider : IScribanApiProvider, IDisposable
{
    private const string NameScribanProperty = "name";
    private readonly ProjectAccessor _projectAccessor;
    private readonly EnvironmentEvents _environmentEvents;

    public ScribanEnvironmentDeprecatedApiProvider(ProjectAccessor projectAccessor, EnvironmentEvents environmentEvents)
    {
        _projectAccessor = projectAccessor;
        _environmentEvents = environmentEvents;

        projectAccessor.ActiveProjectSet += ActiveProjectSet;
        environmentEvents.EnvironmentsChanged += EnvironmentsChanged;
        environmentEvents.ActiveEnvironmentChanged += ActiveEnvironmentChanged;

        UpdateScriptObject();
    }

    public event EventHandler? ScribanObjectChanged;
    public ScribanKey ScribanKey => ScribanKey.EnvironmentDeprecatedDirectAccess;
    public IScriptObject? ScribanObject { get; private set; } = null!;

    public void Dispose()
    {
        _projectAccessor.ActiveProjectSet -= ActiveProjectSet;
        _environmentEvents.EnvironmentsChanged -= EnvironmentsChanged;
        _environmentEvents.ActiveEnvironmentChanged -= ActiveEnvironmentChanged;
    }

    private void ActiveEnvironmentChanged(object? sender, DataEventArgs<Data.Models.Environment> e)
    {
        UpdateScriptObject();
    }

    private void EnvironmentsChanged(object? sender, DataEventArgs<List<Data.Models.Environment>> e)
    {
        UpdateScriptObject();
    }

    private void ActiveProjectSet(object? sender, DataEventArgs<Data.Models.Project> e)
    {
        UpdateScriptObject();
    }

    private void UpdateScriptObject()
    {
        // With no active environment, the object is cleared to null, and listeners are still
        // notified so they drop the old values.
        if (!_projectAccessor.IsActiveEnvironmentSet)
        {
            ScribanObject = null;
            OnScriptObjectsChanged();
            return;
        }

        // The object is hidden and holds the environment name under "name", alongside whatever
        // JsonScriptObjectReader reads from MergedContent.
        var obj = new ScribanSuggestionObject { Hidden = true };
        obj.Add(NameScribanProperty, _projectAccessor.ActiveEnvironment.Name);

        JsonScriptObjectReader.ReadObject(_projectAccessor.ActiveEnvironment.MergedContent, obj);
        // The object is marked read-only only after it has been filled.
        obj.IsReadOnly = true;

        ScribanObject = obj;
        OnScriptObjectsChanged();
    }

    private void OnScriptObjectsChanged()
    {
        ScribanObjectChanged?.Invoke(this, EventArgs.Empty);
    }
}
