/*
 * Raises an operation-changed event when a file that backs one of the watched operation's requests
 * changes on disk. It watches one operation at a time: each OperationLoaded call replaces the
 * previous one, and until the first call every file event is ignored. Create, move and delete
 * events are not acted on.
 */
using Belvara.Common.Extensions;
using Belvara.Core.Api.Operations;
using Belvara.Data.Api.Extensions;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Api.Models;
using Belvara.Rest.Data;
using Belvara.Rest.Data.Models;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Belvara.Rest.Core.Operations
{
    public class RestOperationRequestsWatcher : IProjectFilesWatcher, IRestOperationLoadedHook
    {
        private readonly IOperationEvents _events;
        private IOperationWithDetail<RestOperationDetail, RestRequest> _watchedOperation;

        public RestOperationRequestsWatcher(IOperationEvents events)
        {
            _events = events;
        }

        public Task FileCreated(string path, bool isDirectory)
        {
            return Task.CompletedTask;
        }

        public Task FileChanged(string path)
        {
            if (_watchedOperation == null)
            {
                return Task.CompletedTask;
            }

            // WhereNotNull drops requests without a location, since they cannot map to a file.
            var requestLocations = _watchedOperation.Requests.Select(r => r.Location).WhereNotNull();

            // Each request location is made absolute against the operation and compared ordinally
            // with the reported path. A path that differs only in letter case or separator style
            // is therefore not a match.
            if (!requestLocations.Any(requestLocation => _watchedOperation.ToAbsPath(requestLocation).Equals(path, StringComparison.Ordinal)))
            {
                return Task.CompletedTask;
            }

            _events.OnOperationChanged(_watchedOperation, true);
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

        public void OperationLoaded(IOperationWithDetail<RestOperationDetail, RestRequest> operation)
        {
            _watchedOperation = operation;
        }
    }
}
