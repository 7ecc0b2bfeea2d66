/*
 * Exposes the active project's auth configurations to templates as a script object with a
 * "configs" member, holding one entry per config under its slugified name. The whole object is
 * rebuilt from scratch whenever the active project, its auth configs, its environments or the
 * active environment change. Each later rebuild raises ScribanObjectChanged so listeners pick up
 * the new instance. The constructor's event subscriptions are removed in Dispose.
 */
using System.Globalization;
using System.Text;
using Belvara.Core.Api.Auth;
using Belvara.Core.Auth;
using Belvara.Core.Environments;
using Belvara.Core.Models.Templating;
using Belvara.Core.Projects;
using Belvara.Core.Resources;
using Belvara.Data.Models;
using Scriban.Runtime;

namespace Belvara.Core.Templating.ScribanBelvaraApi;

public sealed class ScribanAuthConfigApiProvider : IScribanApiProvider, IDisposable
{
	private static readonly CompositeFormat AuthConfigNameDocsFormat =
		CompositeFormat.Parse(Strings.Suggestions_Docs_AuthConfig_Name);

	private const string ConfigsKey = "configs";

	private readonly ProjectAccessor _projectAccessor;
	private readonly AuthEvents _authEvents;
	private readonly EnvironmentEvents _environmentEvents;

	public ScribanAuthConfigApiProvider(
		ProjectAccessor projectAccessor,
		AuthEvents authEvents,
		EnvironmentEvents environmentEvents)
	{
		this._projectAccessor = projectAccessor;
		this._authEvents = authEvents;
		this._environmentEvents = environmentEvents;

		projectAccessor.ActiveProjectSet += this.OnActiveProjectSet;
		authEvents.AuthConfigsChanged += this.OnAuthConfigsChanged;
		environmentEvents.EnvironmentsChanged += this.OnEnvironmentsChanged;
		environmentEvents.ActiveEnvironmentChanged += this.OnActiveEnvironmentChanged;

		// No event is raised for the first build, since nothing can have subscribed while the
		// constructor runs.
		this.UpdateScriptObject(false);
	}

	public event EventHandler? ScribanObjectChanged;

	public ScribanKey ScribanKey => ScribanKey.AuthConfig;

	public IScriptObject ScribanObject { get; private set; } = null!;

	public void Dispose()
	{
		this._projectAccessor.ActiveProjectSet -= this.OnActiveProjectSet;
		this._authEvents.AuthConfigsChanged -= this.OnAuthConfigsChanged;
		this._environmentEvents.EnvironmentsChanged -= this.OnEnvironmentsChanged;
		this._environmentEvents.ActiveEnvironmentChanged -= this.OnActiveEnvironmentChanged;
	}

	private void OnActiveProjectSet(object? sender, DataEventArgs<Project> _)
	{
		this.UpdateScriptObject();
	}

	private void OnAuthConfigsChanged(object? sender, DataEventArgs<List<AuthConfig>> _)
	{
		this.UpdateScriptObject();
	}

	private void OnEnvironmentsChanged(object? sender, DataEventArgs<List<Data.Models.Environment>> _)
	{
		this.UpdateScriptObject();
	}

	private void OnActiveEnvironmentChanged(object? sender, DataEventArgs<Data.Models.Environment?> _)
	{
		this.UpdateScriptObject();
	}

	private void UpdateScriptObject(bool fireUpdated = true)
	{
		// A new object is assigned instead of mutating the old one, so anything holding the
		// previous instance keeps a consistent snapshot.
		ScribanObject = new ScribanSuggestionObject
		{
			Details = Strings.Suggestions_Details_Sources_AuthConfigs,
			Docs = Strings.Suggestions_Docs_AuthConfigs
		};

		ScribanObject.SetValue(ConfigsKey, this.BuildAuthConfigsScriptObject(), true);

		if (fireUpdated)
		{
			this.ScribanObjectChanged?.Invoke(this, EventArgs.Empty);
		}
	}

	private IScriptObject BuildAuthConfigsScriptObject()
	{
		// Without an active project, "configs" is an empty object rather than missing.
		if (!this._projectAccessor.IsActiveProjectSet)
		{
			return new ScriptObject();
		}

		var scriptObject = new ScriptObject();

		foreach (var authConfig in this._projectAccessor.ActiveProject.AuthConfigs)
		{
			// The member key comes from the slugified name, while the raw name stays available
			// through the "name" member.
			var safeName = ScribanObjectBuilder.Slugify(authConfig.Name);
			var authConfigScriptObject = this.BuildAuthConfigScriptObject(authConfig);

			scriptObject.SetValue(safeName, authConfigScriptObject, true);
		}

		return scriptObject;
	}

	private IScriptObject BuildAuthConfigScriptObject(AuthConfig authConfig)
	{
		var scriptObject = new ScribanSuggestionObject
		{
			Details = Strings.Suggestions_Details_Sources_AuthConfigs,
			Docs = string.Format(CultureInfo.CurrentCulture, AuthConfigNameDocsFormat, authConfig.Name)
		};

		scriptObject.SetReadOnlyValue("name", authConfig.Name, Strings.Suggestions_Docs_AuthConfig_Name);
		scriptObject.SetReadOnlyValue(
			"provider_name",
			authConfig.ProviderName,
			Strings.Suggestions_Docs_AuthConfig_ProviderName);

		// value and prefixed_value are functions, not stored values, so auth state is fetched only
		// when a template calls them.
		this.AddAuthStateAccessor(
			scriptObject,
			authConfig,
			"value",
			static state => state.NonPrefixedAuthValue,
			Strings.Suggestions_Docs_AuthConfig_Value);

		this.AddAuthStateAccessor(
			scriptObject,
			authConfig,
			"prefixed_value",
			static state => state.PrefixedAuthValue,
			Strings.Suggestions_Docs_AuthConfig_PrefixedValue);

		return scriptObject;
	}

	private void AddAuthStateAccessor<T>(
		ScribanSuggestionObject obj,
		AuthConfig config,
		string name,
		Func<IAuthState, T> accessor,
		string docs)
	{
		// Only the id is captured. Each call resolves AuthService from the rendering context's
		// services, asks it for a valid auth state for that id, then projects the requested value
		// from it.
		var authConfigId = config.Id;

		obj.SetFunctionWithInjectedService<AuthService, Task<T>>(
			name,
			async auth =>
			{
				var state = await auth.GetValidAuthState(authConfigId);
				return accessor(state.State);
			},
			docs);
	}
}
