/*
 * Connects the import streams stored with a project to importer-specific hook adapters, looked up
 * by each stream's ImporterName. Loading rebuilds every stream as an ImportStream<T> whose options
 * type comes from its adapter, with directory paths in the OS separator style. Before a save, the
 * paths are normalized and the adapter prepares each stream. After the save, the paths are
 * converted back and the adapter is told the save happened, so PrepareImportStreamsForSave must be
 * followed by CleanUpImportStreamsAfterSave to restore OS-specific paths on the in-memory streams.
 */
using System.Text.Json;
using Belvara.Common.Extensions;
using Belvara.Common.Utils;
using Belvara.Data.Api.Models;
using Belvara.Data.Api.StorageHooks;
using Belvara.Data.Models;
using Belvara.Infra.Adapters;

namespace Belvara.Data;

public class ImportStreamStorage(
    AdapterProvider<string, IImportStreamStorageHookAdapter> importStreamStorageHooks
)
{
    public async Task ImportStreamDeleted(ImportStream importStream)
    {
        await CallImportStreamHook(importStream, (adapter, stream) => adapter.ImportStreamDeleted(stream));
    }

    internal async Task LoadImportStreamsForProject(Project project)
    {
        // The old list is held in a local and the project gets a new one, filled with the typed
        // replacements in the original order.
        var importStreams = project.ImportStreams;
        project.ImportStreams = new List<ImportStream>();

        foreach (var importStream in importStreams)
        {
            importStream.CreateMissingOperationsDirectory =
                PathUtils.ConvertToOsSpecificPathSeparators(importStream.CreateMissingOperationsDirectory);
            importStream.TrimOperationsDirectoryPrefix =
                PathUtils.ConvertToOsSpecificPathSeparators(importStream.TrimOperationsDirectoryPrefix);

            var hookAdapter = importStreamStorageHooks.GetRequiredAdapter(importStream.ImporterName);

            var streamOptionsType = hookAdapter.OptionsType;
            // Builds the closed generic stream type at run time; its constructor receives the
            // loaded stream and the options object. If RawOptions is not a JsonElement, a new
            // instance of the options type is used instead.
            var streamType = typeof(ImportStream<>).MakeGenericType(streamOptionsType);
            var streamOptions = importStream.RawOptions is JsonElement e
                ? JsonUtil.Deserialize(e, streamOptionsType)
                : streamOptionsType.NewInstance();
            var genericImportStream = (ImportStream)streamType.NewInstance(importStream, streamOptions);

            // The adapter sees each typed stream before it is added to the project.
            await hookAdapter.ImportStreamLoaded(genericImportStream);
            project.ImportStreams.Add(genericImportStream);
        }
    }

    internal async Task PrepareImportStreamsForSave(List<ImportStream> importStreams)
    {
        // Hooks run one stream at a time, in list order, each right after that stream's paths are
        // normalized.
        await CallImportStreamHooks(importStreams, (adapter, importStream) =>
        {
            importStream.CreateMissingOperationsDirectory =
                PathUtils.NormalizePathSeparators(importStream.CreateMissingOperationsDirectory, true);
            importStream.TrimOperationsDirectoryPrefix =
                PathUtils.NormalizePathSeparators(importStream.TrimOperationsDirectoryPrefix, true);
            return adapter.PrepareImportStreamForSave(importStream);
        });
    }

    internal async Task CleanUpImportStreamsAfterSave(List<ImportStream> importStreams)
    {
        await CallImportStreamHooks(importStreams, (adapter, importStream) =>
        {
            importStream.CreateMissingOperationsDirectory =
                PathUtils.ConvertToOsSpecificPathSeparators(importStream.CreateMissingOperationsDirectory);
            importStream.TrimOperationsDirectoryPrefix =
                PathUtils.ConvertToOsSpecificPathSeparators(importStream.TrimOperationsDirectoryPrefix);
            return adapter.ImportStreamSaved(importStream);
        });
    }

    private async Task CallImportStreamHooks(List<ImportStream> importStreams,
        Func<IImportStreamStorageHookAdapter, ImportStream, Task> hook)
    {
        foreach (var importStream in importStreams)
        {
            await CallImportStreamHook(importStream, hook);
        }
    }

    private async Task CallImportStreamHook(ImportStream importStream,
        Func<IImportStreamStorageHookAdapter, ImportStream, Task> hook)
    {
        var hookAdapter = importStreamStorageHooks.GetRequiredAdapter(importStream.ImporterName);
        await hook(hookAdapter, importStream);
    }
}
