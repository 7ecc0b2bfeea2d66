/*
 * Connects REST operations to their request files on disk, handling request content through the
 * IRequestContentStorage registered for the request's content type. On load, the storage reads the
 * content and then every IRestOperationLoadedHook is notified. Before save, the storage writes the
 * content, and any request or part file of this operation that the storage did not report back is
 * deleted. On move or duplication, content paths are adjusted and the request file is moved or
 * copied to a name built from the target. A None content type means no storage and no request
 * file.
 */
using Belvara.Common.Extensions;
using Belvara.Data.Api.Extensions;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Api.Models;
using Belvara.Data.Api.StorageHooks;
using Belvara.Rest.Data.Extensions;
using Belvara.Rest.Data.Models;
using Belvara.Rest.Data.RequestContentStorage;

namespace Belvara.Rest.Data.StorageHooks;

public class RestOperationStorageHook : IOperationStorageHook<RestOperationDetail, RestRequest>
{
    /// <summary>
    /// A request file name is the operation's file name without extension, then this suffix and the
    /// extension, for example get-user-request.json for a JSON body.
    /// </summary>
    private const string RestRequestFileNameSuffix = "-request";

    private readonly Dictionary<RestRequestContentType, IRequestContentStorage> _contentStoragesByType;
    private readonly HashSet<string> _allFileExtensions;
    private readonly IFileService _fileService;
    private readonly IEnumerable<IRestOperationLoadedHook> _hooks;

    public RestOperationStorageHook(
        IFileService fileService,
        IEnumerable<IRestOperationLoadedHook> hooks,
        IEnumerable<IRequestContentStorage> contentStorages)
    {
        _fileService = fileService;
        _hooks = hooks;
        // ToDictionary throws if two storages share a RequestContentType.
        _contentStoragesByType = contentStorages.ToDictionary(x => x.RequestContentType, x => x);
        // Holds each extension a request file can have and skips storages without one. It is used
        // to find leftover request files of other content types.
        _allFileExtensions = new HashSet<string>(_contentStoragesByType.Values.Select(x => x.FileExtension)
            .WhereNotNull());
    }

    public string InvokerName { get; } = "rest";

    public async Task OperationLoaded(IOperationWithDetail<RestOperationDetail, RestRequest> operation)
    {
        var request = operation.GetSingleRequest();
        var contentStorage = GetRequestContentStorage(request.ContentType);
        if (contentStorage is not null)
        {
            await contentStorage.ReadContent(request, operation);
        }

        foreach (var hook in _hooks)
        {
            hook.OperationLoaded(operation);
        }
    }

    public async Task PrepareOperationForSave(IOperationWithDetail<RestOperationDetail, RestRequest> operation)
    {
        // Both detail fields are cleared so that they are not written with the operation.
        operation.Details.JsonSchema = null;
        operation.Details.OperationImported = null;
        var request = operation.GetSingleRequest();
        var contentStorage = GetRequestContentStorage(request.ContentType);

        var changedPaths = new HashSet<string>();
        if (contentStorage is null)
        {
            // Without a content type there is no request file, so Location is cleared and the
            // cleanup below deletes any file left over from an earlier type.
            request.Location = null;
        }
        else
        {
            if (request.Content is null)
            {
                throw new InvalidOperationException("REST request content is null.");
            }

            // Inline storages have no FileExtension, so their requests get no Location.
            request.Location = contentStorage.FileExtension is not null
                ? BuildRequestFileName(operation, contentStorage.FileExtension)
                : null;

            changedPaths = await contentStorage.WriteContent(request, operation);
        }

        // Deletes request and part files of this operation whose absolute paths are not in
        // changedPaths. For example, a leftover get-user-request.txt goes after a body is switched
        // from Raw to JSON.
        DeleteNotReferencedRequests(operation, changedPaths);
        DeleteNotReferencedMultiparts(operation, changedPaths);

        // Entries whose key and value are both empty are dropped. A null list stays null.
        operation.Details.Headers = DeleteEmptyKeyValueEntries(operation.Details.Headers);
        operation.Details.QueryParams = DeleteEmptyKeyValueEntries(operation.Details.QueryParams);
    }

    public Task PrepareOperationForDeletion(IOperationWithDetail<RestOperationDetail, RestRequest> operation)
    {
        foreach (var request in operation.Requests)
        {
            if (request.Location is not null)
            {
                _fileService.DeleteFileIfExists(operation.ToAbsPath(request.Location));
            }

            // With an empty set, every consecutive part file from index 0 is deleted.
            DeleteNotReferencedMultiparts(operation, []);
        }

        return Task.CompletedTask;
    }

    public Task<bool> OperationMoved(IOperationWithDetail<RestOperationDetail, RestRequest> oldOperation, IOperationWithDetail<RestOperationDetail, RestRequest> newOperation)
        => Task.FromResult(OperationDuplicatedOrMoved(oldOperation, newOperation, _fileService.Move));

    public Task<bool> OperationDuplicated(IOperationWithDetail<RestOperationDetail, RestRequest> sourceOperation, IOperationWithDetail<RestOperationDetail, RestRequest> targetOperation)
        => Task.FromResult(OperationDuplicatedOrMoved(sourceOperation, targetOperation, _fileService.Copy));

    /// <summary>
    /// Works on the target's request and resolves its current Location against the source
    /// operation. Content paths are adjusted first. With no Location or no storage extension, the
    /// result is only whether the content changed. Otherwise the file is renamed after the target,
    /// moved or copied by requestFileAction, and true is returned.
    /// </summary>
    private bool OperationDuplicatedOrMoved(
        IOperationWithDetail<RestOperationDetail, RestRequest> requestSourceOperation,
        IOperationWithDetail<RestOperationDetail, RestRequest> targetOperation,
        Action<string, string> requestFileAction)
    {
        var request = targetOperation.GetSingleRequest();
        var contentStorage = GetRequestContentStorage(request.ContentType);
        if (contentStorage is null)
        {
            return false;
        }

        var shouldAdjustRequestFile = contentStorage.AdjustContentAfterMoveOrDuplication(request,
            requestSourceOperation, targetOperation);

        if (request.Location is null || contentStorage.FileExtension is null)
        {
            return shouldAdjustRequestFile;
        }

        var oldAbsoluteRequestFilePath = requestSourceOperation.ToAbsPath(request.Location);
        request.Location = BuildRequestFileName(targetOperation, contentStorage.FileExtension);
        requestFileAction(oldAbsoluteRequestFilePath, targetOperation.ToAbsPath(request.Location));

        return true;
    }

    private string BuildRequestFileName(IOperationWithDetail<RestOperationDetail, RestRequest> operation, string fileExtension)
    {
        return $"{operation.GetFileNameWithoutExtension()}{RestRequestFileNameSuffix}.{fileExtension}";
    }

    private void DeleteNotReferencedRequests(
        IOperationWithDetail<RestOperationDetail, RestRequest> operation,
        HashSet<string> storedPaths)
    {
        // Each known extension is checked with this prefix, so a request file left over from any
        // content type is found.
        var fileNamePrefix = $"{operation.GetFileNameWithoutExtension()}{RestRequestFileNameSuffix}";
        foreach (var extension in _allFileExtensions)
        {
            var fileName = $"{fileNamePrefix}.{extension}";
            var absPath = operation.ToAbsPath(fileName);

            if (!storedPaths.Contains(absPath))
            {
                _fileService.DeleteFileIfExists(absPath);
            }
        }
    }

    private void DeleteNotReferencedMultiparts(
        IOperationWithDetail<RestOperationDetail, RestRequest> operation,
        HashSet<string> storedPaths)
    {
        var index = 0;

        // Scans part files upward from index 0, whose file name ends in part-1, and stops at the
        // first index whose file does not exist. Existing files not in storedPaths are deleted.
        while (true)
        {
            var partFileName = MultipartRequestContentStorage.BuildPartFileName(operation, index);
            partFileName = operation.ToAbsPath(partFileName);
            if (!_fileService.Exists(partFileName))
            {
                break;
            }

            if (!storedPaths.Contains(partFileName))
            {
                _fileService.Delete(partFileName);
            }

            index++;
        }
    }

    private IRequestContentStorage? GetRequestContentStorage(RestRequestContentType contentType)
    {
        // None is the only type with no storage. Any other unregistered type throws.
        if (contentType is RestRequestContentType.None)
        {
            return null;
        }

        if (!_contentStoragesByType.TryGetValue(contentType, out var contentStorage))
        {
            throw new InvalidOperationException($"REST request content type {contentType} not supported.");
        }

        return contentStorage;
    }

    private List<RestKeyValueEntry>? DeleteEmptyKeyValueEntries(List<RestKeyValueEntry>? keyValueEntries)
    {
        return keyValueEntries?.Where(x => !string.IsNullOrEmpty(x.Key) || !string.IsNullOrEmpty(x.Value)).ToList();
    }
}
