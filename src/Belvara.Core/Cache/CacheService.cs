/*
 * Scopes cache reads and writes to the active project. Get and Store read the active project's Id
 * on each call and pass it, with type and key, to CacheStorage. Purge forwards only the types,
 * with no project Id.
 */
using Belvara.Core.Api.Cache;
using Belvara.Core.Projects;
using Belvara.Data;

namespace Belvara.Core.Cache;

public class CacheService : ICacheService
{
    private readonly CacheStorage _cacheStorage;
    private readonly ProjectAccessor _projectAccessor;

    public CacheService(CacheStorage cacheStorage, ProjectAccessor projectAccessor)
    {
        _cacheStorage = cacheStorage;
        _projectAccessor = projectAccessor;
    }

    public async Task<byte[]?> Get(string type, string key)
    {
        var projectId = _projectAccessor.ActiveProject.Id;
        return await _cacheStorage.Get(projectId, type, key);
    }

    public async Task Store(string type, string key, byte[]? value)
    {
        var projectId = _projectAccessor.ActiveProject.Id;
        await _cacheStorage.Set(projectId, type, key, value);
    }

    public Task Purge(params string[] types)
    {
        return _cacheStorage.Purge(types);
    }
}
