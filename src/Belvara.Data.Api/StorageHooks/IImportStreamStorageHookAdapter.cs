/*
 * Adapts a typed import stream hook to an untyped interface, selected by importer name. Each
 * method casts the plain IImportStream to IImportStream<TOptions> and forwards it to the matching
 * hook method. OptionsType reports TOptions, the options type the typed view exposes.
 */
using Belvara.Data.Api.Models;
using Belvara.Infra.Api.Adapters;
using IImportStream = Belvara.Data.Api.Models.IImportStream;

namespace Belvara.Data.Api.StorageHooks;

public interface IImportStreamStorageHookAdapter : IAdapter<string>
{
    Type OptionsType { get; }

    Task ImportStreamLoaded(IImportStream importStream);

    Task PrepareImportStreamForSave(IImportStream importStream);

    Task ImportStreamSaved(IImportStream importStream);

    Task ImportStreamDeleted(IImportStream importStream);
}

public class ImportStreamStorageHookAdapter<TOptions>(IImportStreamStorageHook<TOptions> hook) : IImportStreamStorageHookAdapter
    where TOptions : new()
{
    /// <summary>
    /// The key is ImporterName, so two hooks with the same importer name produce adapters with the
    /// same key.
    /// </summary>
    public string Key => hook.ImporterName;

    public Type OptionsType => typeof(TOptions);

    public Task ImportStreamLoaded(Models.IImportStream importStream)
    {
        // The cast throws InvalidCastException if the stream is not an IImportStream<TOptions>,
        // and the same holds for the other three methods.
        return hook.ImportStreamLoaded((IImportStream<TOptions>)importStream);
    }

    public Task PrepareImportStreamForSave(Models.IImportStream importStream)
    {
        return hook.PrepareImportStreamForSave((IImportStream<TOptions>)importStream);
    }

    public Task ImportStreamSaved(Models.IImportStream importStream)
    {
        return hook.ImportStreamSaved((IImportStream<TOptions>)importStream);
    }

    public Task ImportStreamDeleted(Models.IImportStream importStream)
    {
        return hook.ImportStreamDeleted((IImportStream<TOptions>)importStream);
    }
}
