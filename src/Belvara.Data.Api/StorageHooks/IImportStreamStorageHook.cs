/*
 * Typed callbacks around loading, saving and deleting import streams of one importer.
 * ImportStreamStorageHookAdapter uses ImporterName as its key.
 */
using Belvara.Data.Api.Models;
using IImportStream = Belvara.Data.Api.Models.IImportStream;

namespace Belvara.Data.Api.StorageHooks;

public interface IImportStreamStorageHook<TOptions> where TOptions : new()
{
    string ImporterName { get; }

    Task ImportStreamLoaded(IImportStream<TOptions> importStream);

    Task PrepareImportStreamForSave(IImportStream<TOptions> importStream);

    Task ImportStreamSaved(IImportStream<TOptions> importStream);

    Task ImportStreamDeleted(IImportStream<TOptions> importStream);
}
