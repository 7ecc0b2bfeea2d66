/*
 * Auth configs live in the active project's list. Adding, saving or removing one edits that list,
 * stores the whole project and then raises AuthConfigsChanged with external set to false. States
 * follow one path: GetAuthState finds the config, picks the handler adapter by provider name,
 * turns the stored options JSON into the handler's options type and loads the state for the active
 * environment. GetValidAuthState and UpdateState run the handler through HandleAuth, which stores
 * the resulting state and raises AuthStateChanged whether or not the handler throws.
 */
using Belvara.Common.Utils;
using Belvara.Core.Api.Auth;
using Belvara.Core.Auth.Handler;
using Belvara.Core.DirectorySettings;
using Belvara.Core.Exceptions;
using Belvara.Core.Models;
using Belvara.Core.Models.StatusMessages;
using Belvara.Core.Projects;
using Belvara.Core.Resources;
using Belvara.Core.StatusMessages;
using Belvara.Data.Models;
using Belvara.Infra.Adapters;

namespace Belvara.Core.Auth;

/// <summary>
/// Manages the active project's auth configs and their states; every config change is stored
/// before listeners are notified.
/// </summary>
public class AuthService : IAuthProvider
{
    /// <summary>
    /// Handler adapters keyed by the provider name stored in each auth config.
    /// </summary>
    private readonly AdapterProvider<string, IAuthHandlerAdapter> _authHandlers;
    private readonly ProjectAccessor _projectAccessor;
    private readonly ProjectService _projectService;
    private readonly DirectorySettingsService _directorySettingsService;
    private readonly AuthStateCachedStorage _authStateStorage;
    private readonly AuthEvents _authEvents;
    private readonly StatusMessageService _statusMessageService;

    public AuthService(
        AdapterProvider<string, IAuthHandlerAdapter> authHandlers,
        ProjectAccessor projectAccessor,
        ProjectService projectService,
        DirectorySettingsService directorySettingsService,
        AuthStateCachedStorage authStateStorage,
        AuthEvents authEvents,
        StatusMessageService statusMessageService)
    {
        _authHandlers = authHandlers;
        _projectAccessor = projectAccessor;
        _projectService = projectService;
        _directorySettingsService = directorySettingsService;
        _authStateStorage = authStateStorage;
        _authEvents = authEvents;
        _statusMessageService = statusMessageService;
    }

    public AuthConfig GetAuthConfig(Guid id)
    {
        // A missing id throws ReferencedEntityNotFoundException instead of returning null.
        return _projectAccessor.ActiveProject.AuthConfigs.Find(x => x.Id == id)
               ?? throw new ReferencedEntityNotFoundException(nameof(AuthConfig), id);
    }

    public List<AuthConfig> GetAuths()
    {
        return _projectAccessor.ActiveProject.AuthConfigs;
    }

    public async Task<AuthConfig> AddAuth(AuthConfig authConfig)
    {
        var project = _projectAccessor.ActiveProject;

        // Names are compared with ordinal, case-sensitive equality, and the check runs before the
        // list changes, so a rejected add leaves the project untouched.
        if (project.AuthConfigs.Any(x => x.Name == authConfig.Name))
        {
            throw new AuthAlreadyExistsException(authConfig.Name);
        }

        project.AuthConfigs.Add(authConfig);

        await _projectService.StoreProject(project);

        _authEvents.OnAuthConfigsChanged(project.AuthConfigs, external: false);

        return authConfig;
    }

    public async Task<AuthConfig> SaveAuth(AuthConfig authConfig)
    {
        var project = _projectAccessor.ActiveProject;

        // A config may keep its own name; only another config with that name is a conflict.
        if (project.AuthConfigs.Any(x => x.Name == authConfig.Name && x.Id != authConfig.Id))
        {
            throw new AuthAlreadyExistsException(authConfig.Name);
        }

        // An id that is not in the list gives -1, and the indexer then throws
        // ArgumentOutOfRangeException before anything is stored.
        var index = project.AuthConfigs.FindIndex(x => x.Id == authConfig.Id);
        project.AuthConfigs[index] = authConfig;

        await _projectService.StoreProject(project);

        _authEvents.OnAuthConfigsChanged(project.AuthConfigs, external: false);

        return authConfig;
    }

    public async Task RemoveAuth(Guid id)
    {
        var project = _projectAccessor.ActiveProject;
        // Single throws InvalidOperationException when no config has this id.
        var authConfig = project.AuthConfigs.Single(x => x.Id == id);

        _ = project.AuthConfigs.Remove(authConfig);

        await _projectService.StoreProject(project);

        // States and directory settings are cleaned up only after the project without the config
        // has been stored, and listeners are told last.
        await _authStateStorage.DeleteAllEnvironments(project, id);
        await _directorySettingsService.RemoveAuthFromAllSettings(id);

        _authEvents.OnAuthConfigsChanged(project.AuthConfigs, external: false);
    }

    /// <summary>
    /// Satisfies IAuthProvider by delegating to the overload below.
    /// </summary>
    public async Task<IOperationAuthState> GetValidAuthState(Guid authId, CancellationToken ct)
    {
        return await GetValidAuthState(authId);
    }

    /// <summary>
    /// Handles the auth only when the current state is not valid; throws when it is still not
    /// valid afterwards, e.g. when a user has to sign in first.
    /// </summary>
    public async Task<OperationAuthState> GetValidAuthState(Guid authId)
    {
        var opAuthState = await GetAuthState(authId);
        // Handling is skipped when the state is already valid, so a valid cached state needs no
        // handler call.
        if (!opAuthState.State!.IsValid)
        {
            await HandleAuth(opAuthState);
        }

        opAuthState.State!.EnsureValid();
        return opAuthState;
    }

    public async Task<OperationAuthState> GetAuthState(Guid authId)
    {
        var authConfig = GetAuthConfig(authId);
        var handler = _authHandlers.GetRequiredAdapter(authConfig.ProviderName);
        // This options object is compared with Equals against the cached entry, so edited options
        // make Load pass over the cached state.
        var options = JsonUtil.Deserialize(authConfig.Options, handler.OptionsType)!;
        var state = await _authStateStorage.Load(_projectAccessor.ActiveProject, authId, options, handler);

        return new OperationAuthState(authId, handler, options, state);
    }

    public async Task<OperationAuthState> UpdateState(Guid authId)
    {
        var opAuthState = await GetAuthState(authId);
        // Unlike GetValidAuthState, this runs the handler even when the current state is valid.
        await HandleAuth(opAuthState);
        return opAuthState;
    }

    public async Task ResetState(Guid authId)
    {
        // Only the active environment's state is deleted. The state loaded next comes from storage
        // or is newly created, and it is announced to listeners.
        await _authStateStorage.Delete(_projectAccessor.ActiveProject, authId);
        _authEvents.OnAuthStateChanged(await GetAuthState(authId));
    }

    /// <summary>
    /// States depend on the active environment, so listeners get the state of every config again.
    /// </summary>
    public async Task LoadAuthStatesForCurrentEnvironment()
    {
        // The loop runs over a copy, so a change to the config list between awaits does not
        // disturb it.
        foreach (var authConfig in GetAuths().ToList())
        {
            _authEvents.OnAuthStateChanged(await GetAuthState(authConfig.Id));
        }
    }

    private async Task HandleAuth(OperationAuthState opAuthState)
    {
        using var statusMessage = _statusMessageService.InProgress(
            StatusMessageCategory.Auth,
            Strings.StatusMessage_Auth_Running,
            Strings.StatusMessage_Auth_Succeeded,
            Strings.StatusMessage_Auth_Failed);

        try
        {
            await opAuthState.HandleAuth();
            // Reached only when the handler returns without throwing.
            statusMessage.Success();
        }
        finally
        {
            // A failed attempt is stored too, so its error replaces any earlier tokens.
            await _authStateStorage.Store(_projectAccessor.ActiveProject, opAuthState.AuthConfigId, opAuthState.ProviderOptions!, opAuthState.State!, opAuthState.Provider);
            // Once the finally block finishes, an exception from the handler still propagates to
            // the caller.
            _authEvents.OnAuthStateChanged(opAuthState);
        }
    }
}
