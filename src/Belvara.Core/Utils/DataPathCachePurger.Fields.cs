using Belvara.Data.Api.FileSystem;

namespace Belvara.Core.Utils
{
    public partial class DataPathCachePurger
    {
        private readonly IFileService _fileService;
        private readonly IPathProvider _pathProvider;
    }
}
