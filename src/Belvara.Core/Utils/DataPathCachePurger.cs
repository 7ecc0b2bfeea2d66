/*
 * Purges by deleting the whole data directory if it exists; the work runs synchronously and a
 * completed task is returned.
 */
using System.Threading.Tasks;
using Belvara.Core.Api.Cache;
using Belvara.Data.Api.FileSystem;

namespace Belvara.Core.Utils
{
    public partial class DataPathCachePurger : ICachePurger
    {
        public DataPathCachePurger(IFileService fileService, IPathProvider pathProvider)
        {
            _fileService = fileService;
            _pathProvider = pathProvider;
        }

        public Task Purge()
        {
            // The entire DataDir is removed, not only cached files inside it.
            _fileService.DeleteDirectoryIfExists(_pathProvider.DataDir);
            return Task.CompletedTask;
        }
    }
}
