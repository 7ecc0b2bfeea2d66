/*
 * Deletes a REST history entry's stored response file when the entry is about to be deleted.
 */
using System.Linq;
using Belvara.Common.Utils;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Api.Models;
using Belvara.Data.Api.StorageHooks;
using Belvara.Infra.Api.Adapters;
using Belvara.Rest.Data.Models;

namespace Belvara.Rest.Data.StorageHooks;

public class RestHistoryStorageHook(IFileService fileService, IPathProvider pathProvider)
    : IHistoryStorageHook, IAdapter<string>
{
    public string Key { get; } = "rest";

    public Task PrepareHistoryEntryForDeletion(IHistoryEntry entry)
    {
        // Only the first RestResponseMessage response with a non-empty Location is used. An entry
        // without details or without such a response leaves nothing to delete.
        var restResponseMessage = entry.Detail?.Responses
            ?.Where(x => x.Type == nameof(RestResponseMessage))
            .Select(x => JsonUtil.Deserialize<RestResponseMessage>(x.Content))
            .FirstOrDefault(x => !string.IsNullOrEmpty(x.Location));

        if (restResponseMessage is null)
        {
            return Task.CompletedTask;
        }

        // Location is treated as relative to the data directory.
        var absolutePath = Path.Join(pathProvider.DataDir, restResponseMessage.Location);
        fileService.DeleteFileIfExists(absolutePath);

        return Task.CompletedTask;
    }
}
