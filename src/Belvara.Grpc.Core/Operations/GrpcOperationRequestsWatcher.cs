/*
 * Raises an external-change event for the most recently loaded gRPC operation when one of its
 * request files with a ".json" extension changes on disk. Only one operation is watched at a time,
 * because each load replaces the previous one. Create, move and delete notifications are ignored.
 */
using Belvara.Core.Api.Operations;
using Belvara.Data.Api.Extensions;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Api.Models;
using Belvara.Grpc.Data;
using Belvara.Grpc.Data.Models;

namespace Belvara.Grpc.Core.Operations;

public class GrpcOperationRequestsWatcher : IProjectFilesWatcher, IGrpcOperationLoadedHook
{
    private readonly IOperationEvents _events;

    private IOperationWithDetail<GrpcOperationDetail, GrpcRequest>? _watchedOperation;

    public GrpcOperationRequestsWatcher(
        IOperationEvents events)
    {
        _events = events;
    }

    public Task FileCreated(string path, bool isDirectory)
    {
        return Task.CompletedTask;
    }

    public Task FileChanged(string path)
    {
        // Before any operation has been loaded, nothing is watched. The extension check is ordinal
        // and case-sensitive, so a path ending in ".JSON" is ignored.
        if (_watchedOperation is null || !".json".Equals(Path.GetExtension(path), StringComparison.Ordinal))
        {
            return Task.CompletedTask;
        }

        // Requests without a location are skipped. Each remaining location is resolved to an
        // absolute path and compared ordinally with the changed path, so it must match exactly,
        // including case.
        var changedRequest = _watchedOperation.Requests
            .Select(r => r.Location)
            .WhereNotNull()
            .Any(requestLocation => _watchedOperation.ToAbsPath(requestLocation).Equals(path, StringComparison.Ordinal));

        if (!changedRequest)
        {
            return Task.CompletedTask;
        }

        _events.OnOperationChanged(_watchedOperation, external: true);

        return Task.CompletedTask;
    }

    public Task FileMoved(string oldPath, string newPath, bool isDirectory)
    {
        return Task.CompletedTask;
    }

    public Task FileDeleted(string path, bool isDirectory)
    {
        return Task.CompletedTask;
    }

    public void OperationLoaded(IOperationWithDetail<GrpcOperationDetail, GrpcRequest> operation)
    {
        _watchedOperation = operation;
    }
}
