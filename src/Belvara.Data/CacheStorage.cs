/*
 * Stores byte arrays in the database, keyed by project, type and key, with a sliding expiry: each
 * Get or Set moves an item's Ttl to 30 days from now. CleanUp deletes expired rows and then trims.
 * Set also starts a trim after each save. Trimming deletes the items with the earliest Ttl, in
 * batches, until the total content size is back under 500 MB. Purge deletes whole types at once.
 */
using Belvara.Common.Extensions;
using Belvara.Data.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Belvara.Data;

public class CacheStorage(
    GlobalDbContext dbContext,
    ILogger<CacheStorage> logger,
    TimeProvider timeProvider
)
{
    private readonly GlobalDbContext _dbContext = dbContext;
    private readonly ILogger<CacheStorage> _logger = logger;
    private readonly TimeProvider _timeProvider = timeProvider;

    /// <summary>
    /// This is a lifetime. The entity's Ttl column holds the absolute UTC expiry that GetCurrentTtl
    /// computes from it.
    /// </summary>
    private static readonly TimeSpan Ttl = TimeSpan.FromDays(30);
    private const int MaxCacheSize = 500 * 1024 * 1024; // 500 MB

    public async Task<byte[]?> Get(Guid projectId, string type, string key)
    {
        // The query is tracked so the Ttl change below is saved. A read therefore also writes,
        // which keeps frequently read items from expiring or being trimmed first.
        var cacheItem = await _dbContext.CacheItems
            .AsTracking()
            .FirstOrDefaultAsync(ci => ci.ProjectId == projectId && ci.Key == key && ci.Type == type);

        if (cacheItem == null)
        {
            return null;
        }

        cacheItem.Ttl = GetCurrentTtl();
        await _dbContext.SaveChangesAsync();

        return cacheItem.Content;
    }

    public async Task Set(Guid projectId, string type, string key, byte[] content)
    {
        // Looks up the same project, type and key as Get, so a Set on an existing entry overwrites
        // its content instead of adding a second row.
        var existingCacheItem = await _dbContext.CacheItems
            .AsTracking()
            .FirstOrDefaultAsync(ci => ci.ProjectId == projectId && ci.Key == key && ci.Type == type);

        if (existingCacheItem is not null)
        {
            existingCacheItem.Content = content;
            existingCacheItem.Ttl = GetCurrentTtl();
        }
        else
        {
            _dbContext.CacheItems.Add(new CacheItem
            {
                Content = content,
                Key = key,
                Type = type,
                Ttl = GetCurrentTtl(),
                ProjectId = projectId
            });
        }

        await _dbContext.SaveChangesAsync();

        // because we don't want to block inserting, we just let if run
        _ = TrimCacheSizeIfNecessary(CancellationToken.None);
    }

    public async Task CleanUp(CancellationToken ct = default)
    {
        // ExecuteDeleteAsync runs one DELETE in the database without loading rows, and returns the
        // number of rows removed.
        var removedCacheItems = await _dbContext.CacheItems
            .Where(x => x.Ttl < _timeProvider.GetUtcNowDateTime())
            .ExecuteDeleteAsync(ct);

        _logger.LogDebug("Removed {RemovedCacheItems} outdated cache items", removedCacheItems);

        await TrimCacheSizeIfNecessary(ct);
    }

    public async Task Purge(IEnumerable<string> types)
    {
        foreach (var type in types)
        {
            await _dbContext.CacheItems
                .Where(x => x.Type == type)
                .ExecuteDeleteAsync();

            _logger.LogDebug("Purged cache types {CacheType}", type);
        }
    }

    private DateTime GetCurrentTtl() => _timeProvider.GetUtcNowDateTime() + Ttl;

    private async Task TrimCacheSizeIfNecessary(CancellationToken ct)
    {
        // Content lengths are summed as long so the total does not overflow int past 2 GB.
        var size = await _dbContext.CacheItems.SumAsync(ci => (long)ci.Content.Length, ct);

        // At exactly the limit, bytesToRemove is 0 and the loop below does nothing, so only bytes
        // above 500 MB are removed.
        if (size >= MaxCacheSize)
        {
            var bytesToRemove = size - MaxCacheSize;
            _logger.LogWarning("Cache is too big, need to remove at least {BytesToRemove} bytes", bytesToRemove);
            // Each pass deletes one batch and returns the bytes still owed, which reaches zero or
            // below once enough space has been freed.
            while (bytesToRemove > 0 && !ct.IsCancellationRequested)
            {
                bytesToRemove = await RemoveOldestItems(bytesToRemove, ct);
            }
        }
    }

    private async Task<long> RemoveOldestItems(long bytesToRemove, CancellationToken ct)
    {
        // Takes the 100 items expiring soonest, which are the ones least recently read or written,
        // and reads only their ids and lengths, not their content.
        var items = await _dbContext.CacheItems
            .OrderBy(ci => ci.Ttl)
            .Take(100)
            .Select(x => new { x.Id, Length = x.Content.Length })
            .ToListAsync(cancellationToken: ct);

        List<int> idsToRemove = [];

        // Removes items in order until the debt is covered. Example: owing 20 MB with lengths of
        // 8, 7 and 6 MB leaves 12, then 5, then -1, so three items go and -1 is returned. If the
        // batch runs out first, the positive remainder goes back to the caller for another pass.
        while (bytesToRemove > 0 && idsToRemove.Count != items.Count)
        {
            var item = items[idsToRemove.Count];
            bytesToRemove -= item.Length;
            idsToRemove.Add(item.Id);
        }

        await _dbContext.CacheItems
            .Where(x => idsToRemove.Contains(x.Id))
            .ExecuteDeleteAsync(ct);

        return bytesToRemove;
    }
}
