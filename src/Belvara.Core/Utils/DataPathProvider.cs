/*
 * Allocates data file locations per active project. Each call returns a fresh GUID-named path
 * under DataDir/project/subDirectory, both absolute and relative to DataDir, so the relative form
 * can be stored and later turned back with RelativeDataPathToAbsolute.
 */
using Belvara.Core.Api.Utils;
using Belvara.Core.Projects;
using Belvara.Data.Api.FileSystem;

namespace Belvara.Core.Utils;

public class DataPathProvider : IDataPathProvider
{
    private readonly IPathProvider _pathProvider;
    private readonly ProjectAccessor _projectAccessor;
    private readonly IFileService _fileService;

    public DataPathProvider(IPathProvider pathProvider, ProjectAccessor projectAccessor, IFileService fileService)
    {
        _pathProvider = pathProvider;
        _projectAccessor = projectAccessor;
        _fileService = fileService;
    }

    public (string Absolute, string Relative) GetDataFilePath(string subDirectory)
    {
        var projectName = _projectAccessor.ActiveProject.Name;
        var directory = Path.Join(_pathProvider.DataDir, projectName, subDirectory);
        // Only the directory is created, not the file. E.g. DataDir /data, project Demo and
        // subDirectory img give /data/Demo/img/<guid> and Demo/img/<guid>.
        _fileService.EnsureDirectory(directory);

        var fileName = Guid.NewGuid().ToString();
        var filePath = Path.Join(directory, fileName);
        var relativePath = Path.Join(projectName, subDirectory, fileName);
        return (filePath, relativePath);
    }

    public string RelativeDataPathToAbsolute(string relativePath)
        => Path.Join(_pathProvider.DataDir, relativePath);
}
