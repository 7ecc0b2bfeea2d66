/*
 * Cache entries are keyed by project id, active environment id (null when there is none) and auth
 * config id, and they remember the options they were loaded with. Load returns a cached state only
 * when those options are equal. Otherwise it reads the database for handlers that store state, or
 * creates a new instance, and then caches the result. Store always updates the cache but writes
 * the database only for those handlers.
 */
using Belvara.Common.Extensions;
using Belvara.Core.Api.Auth;
using Belvara.Core.Auth.Handler;
using Belvara.Data;
using Belvara.Data.Models;
using Belvara.Infra;

namespace Belvara.Core.Auth;

/// <summary>
/// Keeps auth states in memory; states of handlers that store their state are also kept in the
/// database, so they survive a restart.
/// </summary>
public class AuthStateCachedStorage
{
    private readonly AuthStateStorage _storage;
    private readonly IMemoryCache<AuthStateCacheKey, AuthStateCacheEntry> _cache;

    public AuthStateCachedStorage(AuthStateStorage storage, IMemoryCache<AuthStateCacheKey, AuthStateCacheEntry> cache)
    {
        _storage = storage;
        _cache = cache;
    }

    public async Task<IAuthState> Load(Project project, Guid authConfigId, object options, IAuthHandlerAdapter handler)
    {
        var key = NewKey(project, project.ActiveEnvironment?.Id, authConfigId);
        if (_cache.TryGetValue(key, out var entry) && entry.Options.Equals(options))
        {
            return entry.State;
        }

        // Handlers without StoreState get a new instance of their state type after every cache
        // miss, for example after a restart or an options change.
        var state = handler.StoreState
            ? (IAuthState)await _storage.LoadAuthState(project, authConfigId, options, handler.StateType)
            : (IAuthState)handler.StateType.NewInstance();

        _cache.SetValue(key, new AuthStateCacheEntry(options, state));
        return state;
    }

    public async Task Store(Project project, Guid authConfigId, object options, IAuthState state, IAuthHandlerAdapter handler)
    {
        _cache.SetValue(NewKey(project, project.ActiveEnvironment?.Id, authConfigId), new AuthStateCacheEntry(options, state));
        if (handler.StoreState)
        {
            await _storage.StoreAuthState(project, authConfigId, state, options);
        }
    }

    public Task Delete(Project project, Guid authConfigId)
    {
        // Removes only the active environment's cache entry; entries for other environments stay.
        _cache.Remove(NewKey(project, project.ActiveEnvironment?.Id, authConfigId));
        return _storage.DeleteAuthState(project, authConfigId);
    }

    /// <summary>
    /// Drops the states of every environment and of none.
    /// </summary>
    public Task DeleteAllEnvironments(Project project, Guid authConfigId)
    {
        // The appended null covers the key used when no environment is active.
        foreach (var envId in project.Environments.Select(e => (Guid?)e.Id).Append(null))
        {
            _cache.Remove(NewKey(project, envId, authConfigId));
        }

        return _storage.DeleteAuthStateAllEnvironments(project, authConfigId);
    }

    private static AuthStateCacheKey NewKey(Project project, Guid? environmentId, Guid authConfigId)
        => new(project.Id, environmentId, authConfigId);
}
