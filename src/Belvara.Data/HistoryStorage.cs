/*
 * Stores and reads request history per project: one HistoryEntry row per operation run, a detail
 * row with the serialized operation, and child rows for its response messages. CreateEntry writes
 * an entry and then prunes old rows against three configured limits. Reads go through the shared
 * QueryEntries filter, newest first, and Convert rebuilds them into typed operations. When
 * operations or directories move, stored paths are rewritten with raw SQL UPDATE statements whose
 * table and column names come from the EF model.
 */
using System.Text.Json;
using Belvara.Common.Utils;
using Belvara.Data.Utils;
using Microsoft.EntityFrameworkCore;
using Belvara.Data.Api.Extensions;
using Belvara.Data.Api.Models;
using Belvara.Data.Api.StorageHooks;
using Belvara.Data.Models;
using Belvara.Infra.Adapters;
using Belvara.Common.Extensions;
using Microsoft.EntityFrameworkCore.Storage;

namespace Belvara.Data;

public class HistoryStorage
{
    /// <summary>
    /// These delimited names are static, so the first instance resolves them from the model and
    /// every later instance reuses them.
    /// </summary>
    private static string _tableName = null!;
    private static string _projectIdColumn = null!;
    private static string _operationNameColumn = null!;
    private static string _projectRelativePathColumn = null!;

    private readonly GlobalDbContext _dbContext;
    private readonly IOperationDetailTypeProvider _operationDetailTypeProvider;
    private readonly BelvaraConfig _belvaraConfig;
    private readonly AdapterProvider<string, IHistoryStorageHook> _storageHooks;
    private readonly TimeProvider _timeProvider;

    public HistoryStorage(
        GlobalDbContext dbContext,
        IOperationDetailTypeProvider operationDetailTypeProvider,
        BelvaraConfig belvaraConfig,
        AdapterProvider<string, IHistoryStorageHook> storageHooks,
        TimeProvider timeProvider
    )
    {
        _dbContext = dbContext;
        _operationDetailTypeProvider = operationDetailTypeProvider;
        _belvaraConfig = belvaraConfig;
        _storageHooks = storageHooks;
        _timeProvider = timeProvider;

        _tableName ??= _dbContext.HistoryEntries.GetDelimitedSchemaAndTableName();
        _projectIdColumn ??= _dbContext.HistoryEntries.GetDelimitedColumnName(x => x.ProjectId);
        _operationNameColumn ??=
            _dbContext.HistoryEntries.GetDelimitedColumnName<HistoryEntry, Operation, string>(o => o.Name);
        _projectRelativePathColumn ??=
            _dbContext.HistoryEntries.GetDelimitedColumnName<HistoryEntry, Operation, string>(o => o.ProjectRelativePath);
    }

    public Task Purge()
    {
        return _dbContext.HistoryEntries.ExecuteDeleteAsync();
    }

    public async Task MoveOperationDirectory(Project project, string oldPath, string newPath)
    {
        var oldRelPath = PathUtils.EnsureTrailingSeparator(project.ToRelPath(oldPath));
        var newRelPath = PathUtils.EnsureTrailingSeparator(project.ToRelPath(newPath));
        // Escapes LIKE wildcards in the path with '$' so they match literally, then appends % to
        // select everything under the directory. The trailing separator keeps a sibling such as
        // a/bc/ from matching a/b/.
        var oldRelPathPattern = SqlUtils.EscapeLike(oldRelPath, '$') + '%';

        // Double-brace holes put the identifiers into the SQL text, while {0} to {3} stay as
        // parameters. SUBSTR is 1-based, hence Length + 1: moving a/b/ to x/ turns a/b/c/op.json
        // into x/ plus SUBSTR(path, 5) = c/op.json, giving x/c/op.json.
        await _dbContext.Database.ExecuteSqlRawAsync(
            $$"""
             UPDATE {{_tableName}}
                   SET {{_projectRelativePathColumn}} = {0} || SUBSTR({{_projectRelativePathColumn}}, {1})
                   WHERE {{_projectIdColumn}} = {2} AND {{_projectRelativePathColumn}} LIKE {3} ESCAPE '$'
             """,
            newRelPath, oldRelPath.Length + 1, project.Id, oldRelPathPattern);
    }

    public async Task MoveOperation(Project project, string oldPath, string newPath)
    {
        var oldRelPath = project.ToRelPath(oldPath);
        var newRelPath = project.ToRelPath(newPath);

        // Matches only the exact relative path, and also renames the operation to the new file
        // name without its extension.
        await _dbContext.Database.ExecuteSqlRawAsync(
            $$"""
             UPDATE {{_tableName}}
                   SET {{_projectRelativePathColumn}} = {0}, {{_operationNameColumn}} = {1}
                   WHERE {{_projectIdColumn}} = {2} AND {{_projectRelativePathColumn}} = {3}
             """,
            newRelPath, Path.GetFileNameWithoutExtension(newPath), project.Id, oldRelPath);
    }

    public async Task<OperationHistoryDetailEntry?> GetLatest(Project project, string operationPath, string invokerName)
    {
        // QueryEntries sorts newest first, so the first match is the latest run; the filtered
        // Include loads responses ordered by Index.
        var result = await QueryEntries(project, operationPath, invokerName)
            .Include(x => x.Detail.Responses.OrderBy(r => r.Index))
            .FirstOrDefaultAsync();
        return result == null ? null : Convert(project, result);
    }

    public async Task<OperationHistoryDetailEntry?> GetById(Project project, int id)
    {
        // The id lookup is not limited to the given project; the project only turns the stored
        // relative path back into an absolute one.
        var result = await QueryEntries(project: null, operationPath: null, invokerName: null)
            .Include(x => x.Detail.Responses.OrderBy(r => r.Index))
            .FirstOrDefaultAsync(x => x.Id == id);
        return result == null ? null : Convert(project, result);
    }

    public async Task<List<OperationHistoryDetailEntry>> GetAll(Project project, string operationPath,
        string invokerName)
    {
        return (await QueryEntries(project, operationPath, invokerName)
                .Include(x => x.Detail.Responses.OrderBy(r => r.Index))
                .ToListAsync())
            .ConvertAll(x => Convert(project, x));
    }

    public async Task CreateEntry(Project project, IOperationWithDetail operation,
        HistoryEntryState state, IEnumerable<InvokerMessage> responses)
    {
        try
        {
            // Change detection stays off during the two inserts. The finally block restores it and
            // clears the tracker, so no entity from this call stays tracked on the shared context.
            _dbContext.ChangeTracker.AutoDetectChangesEnabled = false;
            var entry = new HistoryEntry
            {
                ProjectId = project.Id,
                Operation = new Operation(operation),
                Timestamp = _timeProvider.GetLocalNowDateTime(),
                Detail = new HistoryEntryDetail
                {
                    OperationContent = JsonUtil.Serialize(operation, operation.GetType()),
                },
                State = state,
            };
            _dbContext.HistoryEntries.Add(entry);
            // This first save is needed so that entry.Detail.Id holds its stored value before the
            // response rows reference it.
            await _dbContext.SaveChangesAsync();

            // Index records the enumeration order of the responses, which every read uses to
            // return them in the same order.
            _dbContext.HistoryEntryResponseMessages.AddRange(responses.Select((x, i) => new HistoryEntryResponse
            {
                Index = i,
                Type = x.Type,
                Content = JsonUtil.Serialize(x),
                HistoryEntryDetailId = entry.Detail.Id,
            }));
            await _dbContext.SaveChangesAsync();
        }
        finally
        {
            _dbContext.ChangeTracker.AutoDetectChangesEnabled = true;
            _dbContext.ChangeTracker.Clear();
        }

        // Pruning runs after the new row is saved, so the new entry counts toward the limits.
        await RemoveOldestEntries(project, operation.Path);
    }

    public async Task DeleteEntries(Project project, string operationPath)
    {
        // A null invoker name disables that filter, so entries from every invoker of the operation
        // are removed; unlike pruning, no storage hooks are called here.
        var toDelete = await QueryEntries(project, operationPath, null).Select(x => x.Id).ToListAsync();
        if (toDelete.Count > 0)
        {
            await _dbContext.HistoryEntries.Where(x => toDelete.Contains(x.Id)).ExecuteDeleteAsync();
        }
    }

    private async Task RemoveOldestEntries(Project project, string operationPath)
    {
        // Each query is newest first, and Skip keeps the newest N rows of its scope. With
        // MaxHistoryEntriesPerOperation at 10 and 12 entries for this operation, the two oldest
        // are selected. An entry can exceed several limits and appear more than once in the
        // concatenation, which is why the ids are made distinct.
        var toDelete = await QueryEntries(project: null, operationPath: null, invokerName: null)
            .Skip(_belvaraConfig.MaxHistoryEntries)
            .Concat(QueryEntries(project, operationPath: null, invokerName: null)
                .Skip(_belvaraConfig.MaxHistoryEntriesPerProject))
            .Concat(QueryEntries(project, operationPath, invokerName: null)
                .Skip(_belvaraConfig.MaxHistoryEntriesPerOperation))
            .Include(x => x.Detail.Responses.OrderBy(r => r.Index))
            .ToListAsync();
        var toDeleteIds = toDelete.Select(x => x.Id).Distinct().ToList();
        if (toDeleteIds.Count > 0)
        {
            foreach (var historyEntry in toDelete)
            {
                // The hook is chosen by the invoker of each entry being deleted.
                var invokerAdapter = _storageHooks.GetAdapter(historyEntry.Operation.InvokerName);
                if (invokerAdapter != null)
                {
                    // Hooks run before the bulk delete, while the entry and its loaded responses
                    // are still at hand.
                    await invokerAdapter.PrepareHistoryEntryForDeletion(historyEntry);
                }
            }

            await _dbContext.HistoryEntries.Where(x => toDeleteIds.Contains(x.Id)).ExecuteDeleteAsync();
        }
    }

    private OperationHistoryDetailEntry Convert(Project project, HistoryEntry entry)
    {
        var type = _operationDetailTypeProvider.GetOperationWithDetailsType(entry.Operation.InvokerName);

        var op = (IOperationWithDetail?)JsonUtil.Deserialize(entry.Detail.OperationContent, type);
        // Path and name come from the row columns, not the serialized JSON, because MoveOperation
        // and MoveOperationDirectory update only those columns.
        op!.Path = project.ToAbsPath(entry.Operation.ProjectRelativePath);
        op.ProjectRelativePath = entry.Operation.ProjectRelativePath;
        op.Name = entry.Operation.Name;

        var responses = entry.Detail.Responses.Select(x => JsonUtil.Deserialize<JsonElement>(x.Content)).ToList();
        return new OperationHistoryDetailEntry(op, responses)
        {
            Id = entry.Id,
            Timestamp = entry.Timestamp,
        };
    }

    private IQueryable<HistoryEntry> QueryEntries(Project? project, string? operationPath,
        string? invokerName)
    {
        // Each null argument disables its filter; the operation path is compared as a
        // project-relative path.
        var operationRelPath = operationPath == null ? null : project?.ToRelPath(operationPath);

        return _dbContext.HistoryEntries
            .AsNoTracking()
            .Where(x =>
                (project == null || x.ProjectId == project.Id) &&
                (operationPath == null || x.Operation.ProjectRelativePath == operationRelPath) &&
                (invokerName == null || x.Operation.InvokerName == invokerName))
            .OrderByDescending(x => x.Timestamp);
    }
}
