/*
 * Entity Framework Core context for the application-wide database, whose entity mappings come from
 * every configuration class in this assembly. Besides the entity sets, it offers a raw VACUUM
 * command and helpers that run a delegate inside a database transaction. Each attempt commits on
 * success and rolls back on any exception, and the whole transaction is retried a bounded number
 * of times before giving up.
 */
using Belvara.Data.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

#nullable disable

namespace Belvara.Data;

public class GlobalDbContext(DbContextOptions options, ILogger<GlobalDbContext> logger) : DbContext(options)
{
    public DbSet<RecentProjectInfo> RecentProjects { get; set; }
    public DbSet<AuthState> AuthStates { get; set; }
    public DbSet<UserEnvironment> UserEnvironments { get; set; }
    public DbSet<ActiveEnvironment> ActiveEnvironments { get; set; }
    public DbSet<AppInfo> AppInfos { get; set; }
    public DbSet<HistoryEntry> HistoryEntries { get; set; }
    public DbSet<HistoryEntryDetail> HistoryEntryDetails { get; set; }
    public DbSet<HistoryEntryResponse> HistoryEntryResponseMessages { get; set; }
    public DbSet<CacheItem> CacheItems { get; set; }
    public DbSet<UserVariable> UserVariables { get; set; }
    public DbSet<WindowInformation> WindowInformations { get; set; }

    private const int DefaultMaxRetryCount = 5;

    /// <summary>
    /// Sends a raw VACUUM statement directly, outside the transaction helpers; the returned task
    /// completes when the statement finishes.
    /// </summary>
    public Task Cleanup()
    {
        return Database.ExecuteSqlRawAsync("VACUUM");
    }

    /// <summary>
    /// Adapts a result-less delegate to the generic async retry helper by returning a null object,
    /// so it always uses the default attempt count.
    /// </summary>
    public Task RunInRetryTransaction(Func<Task> func)
    {
        return RunInRetryTransactionAsync(async () =>
        {
            await func();
            return default(object)!;
        });
    }

    /// <summary>
    /// Calls the transaction wrapper up to maxRetryCount times and logs each failure as a warning.
    /// With the default of 5, a delegate that fails every time runs five times and then an
    /// InvalidOperationException is thrown. A value of zero or less throws at once without running
    /// the delegate. Every exception type is caught, so failures raised by the delegate itself are
    /// retried too.
    /// </summary>
    public async Task<T> RunInRetryTransactionAsync<T>(Func<Task<T>> func, int maxRetryCount = DefaultMaxRetryCount)
    {
        for (var i = 0; i < maxRetryCount; i++)
        {
            try
            {
                return await RunInTransactionAsync(func);
            }
            catch (Exception e)
            {
                logger.LogWarning(e, "Failed to run query");
            }
        }

        throw new InvalidOperationException($"Failed to run query after {maxRetryCount} retries.");
    }

    public T RunInRetryTransaction<T>(Func<T> func, int maxRetryCount = DefaultMaxRetryCount)
    {
        // Keeps the last failure so the final exception can carry it as its inner exception.
        Exception innermostException = null!;
        for (var i = 0; i < maxRetryCount; i++)
        {
            try
            {
                return RunInTransaction(func);
            }
            catch (Exception e)
            {
                logger.LogWarning(e, "Failed to run query");
                innermostException = e;
            }
        }

        throw new InvalidOperationException($"Failed to run query after {maxRetryCount} retries.", innermostException);
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.ApplyConfigurationsFromAssembly(typeof(GlobalDbContext).Assembly);
    }

    private async Task<T> RunInTransactionAsync<T>(Func<Task<T>> func)
    {
        await using var transaction = await Database.BeginTransactionAsync();
        try
        {
            var result = await func();
            await transaction.CommitAsync();
            return result;
        }
        catch (Exception)
        {
            await transaction.RollbackAsync();
            throw;
        }
    }

    private T RunInTransaction<T>(Func<T> func)
    {
        using var transaction = Database.BeginTransaction();
        try
        {
            var result = func();
            transaction.Commit();
            return result;
        }
        catch (Exception)
        {
            transaction.Rollback();
            throw;
        }
    }
}
