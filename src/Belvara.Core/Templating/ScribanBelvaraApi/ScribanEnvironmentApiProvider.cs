/*
 * Republishes the deprecated environment provider's script object under the environment key,
 * wrapped with suggestion details and docs naming the active environment. It recomputes only when
 * that provider raises ScribanObjectChanged, and then raises its own event, including when the
 * result becomes null.
 */
using System.Globalization;
using System.Text;
using Belvara.Core.Models.Templating;
using Belvara.Core.Projects;
using Belvara.Core.Resources;
using Scriban.Runtime;

namespace Belvara.Core.Templating.ScribanBelvaraApi;

public sealed class ScribanEnvironmentApiProvider : IScribanApiProvider, IDisposable
{
	private static readonly CompositeFormat EnvironmentNameDocsFormat =
		CompositeFormat.Parse(Strings.Suggestions_Docs_Environment_Name);

	private readonly ScribanEnvironmentDeprecatedApiProvider _envApiProvider;
	private readonly ProjectAccessor _projectAccessor;

	public ScribanEnvironmentApiProvider(
		ScribanEnvironmentDeprecatedApiProvider envApiProvider,
		ProjectAccessor projectAccessor)
	{
		this._envApiProvider = envApiProvider;
		this._projectAccessor = projectAccessor;

		this._envApiProvider.ScribanObjectChanged += this.OnEnvScribanObjectChanged;
		// Runs before anyone can subscribe, so the event raised here reaches no handler.
		this.UpdateScriptObject();
	}

	public event EventHandler? ScribanObjectChanged;

	public ScribanKey ScribanKey => ScribanKey.Environment;

	public IScriptObject? ScribanObject { get; private set; }

	public void Dispose()
	{
		this._envApiProvider.ScribanObjectChanged -= this.OnEnvScribanObjectChanged;
	}

	private void OnEnvScribanObjectChanged(object? sender, EventArgs e)
	{
		this.UpdateScriptObject();
	}

	private void UpdateScriptObject()
	{
		var envScriptObject = this._envApiProvider.ScribanObject;
		// The object is null when the wrapped provider has nothing or no environment is active;
		// ScribanTemplateService then drops this key from new contexts.
		if (envScriptObject is null || !this._projectAccessor.IsActiveEnvironmentSet)
		{
			this.ScribanObject = null;
			this.OnScriptObjectsChanged();
			return;
		}

		var envDisplayName = string.Format(
			CultureInfo.CurrentCulture,
			EnvironmentNameDocsFormat,
			this._projectAccessor.ActiveEnvironment.Name);

		this.ScribanObject = new ScribanSuggestionObject(envScriptObject)
		{
			Details = Strings.Suggestions_Details_Sources_Environment,
			Docs = envDisplayName
		};

		this.OnScriptObjectsChanged();
	}

	private void OnScriptObjectsChanged()
	{
		this.ScribanObjectChanged?.Invoke(this, EventArgs.Empty);
	}
}
