/*
 * Base import-stream hook whose load and save steps do nothing by default. Deletion always reports
 * the stream's Id through the shared ImportStreamEvents. Subclasses supply ImporterName and
 * override only the steps they need.
 */
using Belvara.Data.Api.Models;
using Belvara.Data.Api.StorageHooks;
using Belvara.Grpc.Data.Events;

namespace Belvara.Grpc.Data.StorageHooks;

public abstract class BaseImportStreamStorageHook<TOptions> : IImportStreamStorageHook<TOptions> where TOptions : new()
{
    private readonly ImportStreamEvents _importStreamEvents;
    public abstract string ImporterName { get; }

    protected BaseImportStreamStorageHook(ImportStreamEvents importStreamEvents)
    {
        _importStreamEvents = importStreamEvents;
    }

    /// <summary>
    /// These three defaults return a completed task without touching the stream.
    /// </summary>
    public virtual Task ImportStreamLoaded(IImportStream<TOptions> importStream) => Task.CompletedTask;

    public virtual Task ImportStreamSaved(IImportStream<TOptions> importStream) => Task.CompletedTask;

    public virtual Task PrepareImportStreamForSave(IImportStream<TOptions> importStream) => Task.CompletedTask;

    /// <summary>
    /// This method is not virtual, so subclasses can't skip the deletion event.
    /// </summary>
    public Task ImportStreamDeleted(IImportStream<TOptions> importStream)
    {
        _importStreamEvents.OnImportStreamDeleted(importStream.Id);
        return Task.CompletedTask;
    }
}
