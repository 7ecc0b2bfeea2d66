/*
 * Collects script objects from every registered API provider into a dictionary keyed by ScribanKey
 * and builds fresh template contexts from it. Providers are snapshotted at construction and again
 * whenever one raises ScribanObjectChanged, after which TemplatingEvents announces the change.
 * Contexts created earlier keep the objects they were given.
 */
using Belvara.Core.Api.Templating;
using Belvara.Core.Templating.ScribanBelvaraApi;
using Microsoft.Extensions.DependencyInjection;
using Scriban;
using Scriban.Functions;
using Scriban.Runtime;

namespace Belvara.Core.Templating;

public sealed class ScribanTemplateService : ITemplateService, IDisposable
{
	private static readonly BuiltinFunctions ScribanBuiltInFunctions = new();

	private readonly IEnumerable<IScribanApiProvider> _apiProviders;
	private readonly IServiceScopeFactory _scopeFactory;
	private readonly TemplatingEvents _templatingEvents;

	private readonly Dictionary<ScribanKey, IScriptObject> _scriptObjects = new();

	public ScribanTemplateService(
		IEnumerable<IScribanApiProvider> apiProviders,
		TemplatingEvents templatingEvents,
		IServiceScopeFactory scopeFactory)
	{
		this._apiProviders = apiProviders;
		this._templatingEvents = templatingEvents;
		this._scopeFactory = scopeFactory;

		this.Init();
	}

	public ITemplateContext NewContext()
	{
		var context = new TemplateContext();

		foreach (var scriptObject in this.BuildScribanObjects())
		{
			context.PushGlobal(scriptObject);
		}

		return new ScribanTemplateContext(context, this._scopeFactory);
	}

	public void Dispose()
	{
		foreach (var provider in this._apiProviders)
		{
			provider.ScribanObjectChanged -= this.OnTemplateContextChanged;
		}
	}

	internal IEnumerable<IScriptObject> BuildScribanObjects(
		bool includeScribanBuiltIn = false)
	{
		// Ordering by key gives every new context the same global stack order, regardless of
		// dictionary insertion order.
		var entries = this._scriptObjects.OrderBy(kvp => kvp.Key);
		foreach (var (_, value) in entries)
		{
			yield return value;
		}

		if (includeScribanBuiltIn)
		{
			yield return ScribanBuiltInFunctions;
		}
	}

	private void Init()
	{
		foreach (var provider in this._apiProviders)
		{
			this.UpdateScriptObject(provider);
			provider.ScribanObjectChanged += this.OnTemplateContextChanged;
		}

		// Raised once, after all providers are loaded, flagged as the initial load.
		this._templatingEvents.OnTemplateContextChanged(true);
	}

	private void OnTemplateContextChanged(object? sender, EventArgs eventArgs)
	{
		// Relies on providers passing themselves as sender, as the providers here do.
		var provider = (IScribanApiProvider)sender!;
		this.UpdateScriptObject(provider);
		this._templatingEvents.OnTemplateContextChanged(false);
	}

	private void UpdateScriptObject(IScribanApiProvider provider)
	{
		var obj = provider.ScribanObject;
		if (obj is null)
		{
			this._scriptObjects.Remove(provider.ScribanKey);
			return;
		}

		// This key's object is pushed as-is so its members become top-level globals. Every other
		// provider is nested under its script name, giving a root object whose one member is named
		// after the key.
		if (provider.ScribanKey == ScribanKey.EnvironmentDeprecatedDirectAccess)
		{
			this._scriptObjects[provider.ScribanKey] = obj;
			return;
		}

		var scriptObject = new ScriptObject();
		scriptObject.SetValue(ScribanKeyScriptNames.GetScriptName(provider.ScribanKey), obj, true);
		this._scriptObjects[provider.ScribanKey] = scriptObject;
	}
}
