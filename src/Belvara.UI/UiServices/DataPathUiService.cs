/*
 * Ensures the data directory exists and exposes it to the UI as a URL mapped through the main
 * window.
 */
using Belvara.Data.Api.FileSystem;
using SpiderEye;

namespace Belvara.UI.UiServices;

public class DataPathUiService
{
    private readonly IPathProvider _pathProvider;
    private readonly IFileService _fileService;
    private Uri? _dataPathBaseUrl;

    public DataPathUiService(IPathProvider pathProvider, IFileService fileService)
    {
        _pathProvider = pathProvider;
        _fileService = fileService;
    }

    /// <summary>
    /// Valid only after Initialize; before that the field is null and ToString throws.
    /// </summary>
    public string GetDataPathBaseUrl()
    {
        return _dataPathBaseUrl!.ToString();
    }

    internal void Initialize(Window mainWindow)
    {
        // The directory is created first, so that the mapping points to a folder that exists.
        _fileService.EnsureDirectory(_pathProvider.DataDir);

        _dataPathBaseUrl = mainWindow.RegisterLocalDirectoryMapping(_pathProvider.DataDir);
    }
}
