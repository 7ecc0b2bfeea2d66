/*
 * Performs application startup in a fixed sequence. On macOS it first moves configuration and data
 * directories from their old locations to the current ones, and on other platforms it skips that
 * step. It then initializes the database, the app info for the given kind and the auto-updater,
 * and finally runs the startup hooks and returns their task. Relocation runs before every other
 * step.
 */
using System.Runtime.InteropServices;
using System.IO.Abstractions;
using Belvara.Core.AppInfos;
using Belvara.Core.Models;
using Belvara.Core.Updater;
using Belvara.Data;
using Belvara.Data.Api.FileSystem;

namespace Belvara.Core;

public class AppInitializer
{
    private readonly IFileSystem _fileSystem;
    private readonly DbInitializer _dbInitializer;
    private readonly AutoUpdaterService _autoUpdaterService;
    private readonly AppInfoService _appInfoService;
    private readonly IPathProvider _pathProvider;
    private readonly AppHookService _appHookService;

    public AppInitializer(
        DbInitializer dbInitializer,
        AutoUpdaterService autoUpdaterService,
        AppHookService appHookService,
        AppInfoService appInfoService,
        IPathProvider pathProvider,
        IFileSystem fileSystem)
    {
        _dbInitializer = dbInitializer;
        _autoUpdaterService = autoUpdaterService;
        _appHookService = appHookService;
        _appInfoService = appInfoService;
        _pathProvider = pathProvider;
        _fileSystem = fileSystem;
    }

    /// <summary>
    /// The method is not async, so the synchronous steps finish before the hook task exists, and an
    /// exception from any of them is thrown directly to the caller rather than through the returned
    /// task.
    /// </summary>
    public Task Initialize(AppKind appKind)
    {
        CopyBelvaraFilesToNewLocationIfNeeded();

        _dbInitializer.Initialize();
        _appInfoService.Initialize(appKind);
        _autoUpdaterService.Initialize();
        return _appHookService.AppStarted();
    }

    private void CopyBelvaraFilesToNewLocationIfNeeded()
    {
        // Old locations are only migrated on macOS; other platforms return here.
        if (!RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            return;
        }

        // When configuration and data share one directory, the old data is merged into it below
        // rather than moved whole.
        bool usesTheSameTargetLocation = _pathProvider.ConfigurationDir == _pathProvider.DataDir;

        var configLocationExists = _fileSystem.Directory.Exists(_pathProvider.ConfigurationDir);
        // If the shared directory already exists, the method returns without looking at either old
        // location.
        if (configLocationExists && usesTheSameTargetLocation)
        {
            return;
        }

        // Move configuration first since it uses the data location as well
        if (_fileSystem.Directory.Exists(_pathProvider.OldMacosConfigurationDir) &&
            !_fileSystem.Directory.Exists(_pathProvider.ConfigurationDir))
        {
            // Directory.Move requires the destination to be absent, which the check above ensures,
            // so an existing configuration directory is never replaced.
            _fileSystem.Directory.Move(_pathProvider.OldMacosConfigurationDir, _pathProvider.ConfigurationDir);
        }

        if (!_fileSystem.Directory.Exists(_pathProvider.OldMacosDataDir))
        {
            return;
        }

        // In the shared case the configuration move above can already have created the target. The
        // old data is therefore merged into it entry by entry.
        if (usesTheSameTargetLocation && _fileSystem.Directory.Exists(_pathProvider.DataDir))
        {
            MoveDirectory(_pathProvider.OldMacosDataDir, _pathProvider.DataDir);
            return;
        }

        // With separate locations the old data directory is moved whole only when no data
        // directory exists yet; otherwise it stays where it is.
        if (!_fileSystem.Directory.Exists(_pathProvider.DataDir))
        {
            _fileSystem.Directory.Move(_pathProvider.OldMacosDataDir, _pathProvider.DataDir);
        }
    }

    /// <summary>
    /// Recursively merges the source into the destination: it creates the destination, then handles
    /// each subdirectory depth-first, then moves each file. Finally it deletes the emptied source.
    /// For example, old/a/b.txt becomes dest/a/b.txt, after which old/a and then old are removed.
    /// MoveTo with overwrite false throws if a same-named file already exists, which stops the
    /// merge partway.
    /// </summary>
    private void MoveDirectory(string sourceDirName, string destDirName)
    {
        _fileSystem.Directory.CreateDirectory(destDirName);
        var directory = _fileSystem.DirectoryInfo.New(sourceDirName);

        foreach (var subdirectory in directory.GetDirectories())
        {
            string targetPath = Path.Join(destDirName, subdirectory.Name);
            MoveDirectory(subdirectory.FullName, targetPath);
        }

        foreach (var file in directory.GetFiles())
        {
            string targetPath = Path.Join(destDirName, file.Name);
            file.MoveTo(targetPath, false);
        }

        directory.Delete();
    }
}
