/*
 * Base hook for import streams. Loading, saving and preparing for save do nothing unless
 * overridden. Deletion cannot be overridden and reports the stream's id through the shared
 * ImportStreamEvents, so listeners hear about each deleted stream.
 */
using Belvara.Data.Api.Models;
using Belvara.Data.Api.StorageHooks;
using Belvara.Rest.Data.Events;

namespace Belvara.Rest.Data.StorageHooks;

public abstract class BaseImportStreamStorageHook<TOptions>(ImportStreamEvents importStreamEvents)
    : IImportStreamStorageHook<TOptions>
    where TOptions : new()
{
    public abstract string ImporterName { get; }

    public virtual Task ImportStreamLoaded(IImportStream<TOptions> importStream)
    {
        return Task.CompletedTask;
    }

    public virtual Task ImportStreamSaved(IImportStream<TOptions> importStream)
    {
        return Task.CompletedTask;
    }

    public virtual Task PrepareImportStreamForSave(IImportStream<TOptions> importStream)
    {
        return Task.CompletedTask;
    }

    public Task ImportStreamDeleted(IImportStream<TOptions> importStream)
    {
        importStreamEvents.OnImportStreamDeleted(importStream.Id);
        return Task.CompletedTask;
    }
}
