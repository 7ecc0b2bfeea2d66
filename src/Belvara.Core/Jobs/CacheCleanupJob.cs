/*
 * On each run, hands cache cleanup to the cache storage, passing the cancellation token.
 */
using Belvara.Data;

namespace Belvara.Core.Jobs;

public class CacheCleanupJob : IBackgroundJob
{
    private readonly CacheStorage _cacheStorage;

    public CacheCleanupJob(CacheStorage cacheStorage)
    {
        _cacheStorage = cacheStorage;
    }

    public async Task Run(CancellationToken ct)
    {
        await _cacheStorage.CleanUp(ct);
    }
}
