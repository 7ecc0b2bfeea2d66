/*
 * Keeps each gRPC request body in its own JSON file next to the operation. On load it reads every
 * request that has a Location into JsonContent and then runs each IGrpcOperationLoadedHook. On
 * save it clears computed details, writes each body to a name built from the operation file name
 * and clears the inline content. It then deletes request files that are no longer referenced and
 * drops empty metadata. Deleting, moving and duplicating apply the same per-request file handling,
 * so request files follow their operation.
 */
using Belvara.Data.Api.Extensions;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Api.Models;
using Belvara.Data.Api.StorageHooks;
using Belvara.Common.Utils;
using Belvara.Grpc.Data.Models;

namespace Belvara.Grpc.Data.StorageHooks;

public class GrpcOperationStorageHook : IOperationStorageHook<GrpcOperationDetail, GrpcRequest>
{
    public const string RequestFileNameExtension = ".json";

    private const string InitialGrpcRequestFileNameSuffix = "-request";

    private readonly IFileService _files;
    /// <summary>
    /// Each hook is called once per load, after all request files have been attempted.
    /// </summary>
    private readonly IEnumerable<IGrpcOperationLoadedHook> _hooks;

    public GrpcOperationStorageHook(IFileService files, IEnumerable<IGrpcOperationLoadedHook> hooks)
    {
        _files = files;
        _hooks = hooks;
    }

    public string InvokerName => GrpcConstants.InvokerName;

    /// <summary>
    /// Requests with no Location keep whatever JsonContent they already have.
    /// </summary>
    public async Task OperationLoaded(IOperationWithDetail<GrpcOperationDetail, GrpcRequest> operation)
    {
        var multiEx = new MultiExceptionUtil();
        foreach (var request in operation.Requests)
        {
            if (request.Location == null) continue;

            var requestFileLocation = operation.ToAbsPath(request.Location);
            try
            {
                request.JsonContent = await _files.ReadText(requestFileLocation);
            }
            catch (Exception ex)
            {
                // The loop keeps going after a failed read, so later requests still load and hooks
                // still run.
                multiEx.AddException(ex);
            }
        }

        foreach (var hook in _hooks)
        {
            hook.OperationLoaded(operation);
        }

        // Reached only after every read and hook, so one failed file does not block the rest.
        multiEx.ThrowIfNeeded();
    }

    public async Task PrepareOperationForSave(IOperationWithDetail<GrpcOperationDetail, GrpcRequest> operation)
    {
        // Remove computed details because they can have random values
        // no matter if the input and other settings did not change.
        operation.Details.JsonSchema = null;
        operation.Details.Declaration = null;
        operation.Details.MethodImported = null;

        // Requests are renamed by position. Streamed operations named GetUser get
        // GetUser-request-0.json, GetUser-request-1.json and so on, while a unary one gets
        // GetUser-request.json. A null body is written as an empty file.
        for (var i = 0; i < operation.Requests.Count; i++)
        {
            var request = operation.Requests[i];
            request.Location = BuildRequestFileName(operation, i);
            var requestFileLocation = operation.ToAbsPath(request.Location);
            await _files.WriteText(requestFileLocation, request.JsonContent ?? string.Empty);
            // Clearing it keeps the body out of the operation's own stored data, since the file
            // now holds it.
            request.JsonContent = null;
        }

        // This runs after the writes, so the renamed files already exist and only leftovers past
        // them are removed.
        DeleteNotReferencedRequests(operation);

        // Entries whose key and value are both empty are dropped.
        operation.Details.Metadata = DeleteEmptyMetadataEntries(operation.Details.Metadata);
    }

    public Task PrepareOperationForDeletion(IOperationWithDetail<GrpcOperationDetail, GrpcRequest> operation)
    {
        foreach (var request in operation.Requests)
        {
            // Requests with no file have nothing to delete.
            if (request.Location == null) continue;
            
            var requestFileLocation = operation.ToAbsPath(request.Location);
            _files.DeleteFileIfExists(requestFileLocation);
        }

        return Task.CompletedTask;
    }

    public Task<bool> OperationMoved(IOperationWithDetail<GrpcOperationDetail, GrpcRequest> oldOperation, IOperationWithDetail<GrpcOperationDetail, GrpcRequest> newOperation)
        => OperationDuplicatedOrMoved(oldOperation, newOperation, _files.Move);

    public Task<bool> OperationDuplicated(IOperationWithDetail<GrpcOperationDetail, GrpcRequest> sourceOperation, IOperationWithDetail<GrpcOperationDetail, GrpcRequest> targetOperation)
        => OperationDuplicatedOrMoved(sourceOperation, targetOperation, _files.Copy);

    /// <summary>
    /// The target's requests still hold the source's relative locations, so old paths resolve
    /// against the source and new names against the target. The index grows only for requests with
    /// a Location, so the new names have no gaps. The result is true whenever the target has any
    /// requests, even if none had a file.
    /// </summary>
    private Task<bool> OperationDuplicatedOrMoved(
        IOperationWithDetail<GrpcOperationDetail, GrpcRequest> requestSourceOperation,
        IOperationWithDetail<GrpcOperationDetail, GrpcRequest> targetOperation,
        Action<string, string> requestFileAction)
    {
        var index = 0;
        foreach (var request in targetOperation.Requests)
        {
            if (request.Location == null) continue;

            var oldFileLocation = requestSourceOperation.ToAbsPath(request.Location);
            request.Location = BuildRequestFileName(targetOperation, index);
            var newFileLocation = targetOperation.ToAbsPath(request.Location);
            requestFileAction.Invoke(oldFileLocation, newFileLocation);
            index++;
        }

        return Task.FromResult(targetOperation.Requests.Count > 0);
    }

    /// <summary>
    /// The index appears in the name only for operations with streamed requests.
    /// </summary>
    private string BuildRequestFileName(IOperationWithDetail<GrpcOperationDetail, GrpcRequest> operation, int index)
    {
        var fileNameBase = operation.GetFileNameWithoutExtension() + InitialGrpcRequestFileNameSuffix;
        return operation.OperationType.HasStreamedRequests()
            ? BuildFileNameWithIndex(fileNameBase, index)
            : BuildFileName(fileNameBase);
    }

    private string BuildFileNameWithIndex(string fileNameBase, int index)
    {
        return $"{fileNameBase}-{index}{RequestFileNameExtension}";
    }

    private string BuildFileName(string fileNameBase) => fileNameBase + RequestFileNameExtension;

    /// <summary>
    /// A streamed operation first loses the unindexed file of a unary layout. Indexed files are
    /// then deleted from Requests.Count for streamed operations, or from 0 for unary ones. Deletion
    /// stops at the first missing index. For example, with 2 streamed requests and files -0 to -3
    /// present, it deletes -2 and -3 and stops when -4 is missing.
    /// </summary>
    private void DeleteNotReferencedRequests(IOperationWithDetail<GrpcOperationDetail, GrpcRequest> operation)
    {
        var fileNameBase = operation.GetFileNameWithoutExtension() + InitialGrpcRequestFileNameSuffix;

        if (operation.OperationType.HasStreamedRequests())
        {
            var unaryRequestFile = BuildFileName(fileNameBase);
            var absFilePath = operation.ToAbsPath(unaryRequestFile);
            if (_files.Exists(absFilePath))
            {
                _files.Delete(absFilePath);
            }
        }

        var start = operation.OperationType.HasStreamedRequests() ? operation.Requests.Count : 0;
        while (true)
        {
            var streamedRequestFile = BuildFileNameWithIndex(fileNameBase, start);
            var absFilePath = operation.ToAbsPath(streamedRequestFile);
            if (!_files.Exists(absFilePath)) break;

            _files.Delete(absFilePath);
            start += 1;
        }
    }

    /// <summary>
    /// Null stays null, so an unset list is not turned into an empty one.
    /// </summary>
    private List<GrpcMetadataEntry>? DeleteEmptyMetadataEntries(List<GrpcMetadataEntry>? metadataEntries)
    {
        if (metadataEntries == null) return null;
        return metadataEntries.Where(x => !string.IsNullOrEmpty(x.Key) || !string.IsNullOrEmpty(x.Value)).ToList();
    }
}
