/*
 * Entry point for applying a downloaded update. If the updater holds a pending item whose file
 * exists, it builds the script path in the updates directory and hands that path, the item path
 * and the restart flag to the platform IAutoUpdateInstaller, which writes and launches the script.
 */
using Belvara.Data.Api.FileSystem;
using System.IO.Abstractions;

using System.Diagnostics.CodeAnalysis;

namespace Belvara.Core.Updater;

public class AutoUpdateInstaller
{
    private const string UpdateScriptName = "belvara-updater";

    private readonly IAutoUpdateInstaller _installer;
    private readonly AutoUpdaterService _updater;
    private readonly IPathProvider _pathProvider;
    private readonly IFileSystem _fileSystem;

    public AutoUpdateInstaller(IAutoUpdateInstaller installer, AutoUpdaterService updater, IPathProvider pathProvider,
        IFileSystem fileSystem)
    {
        _installer = installer;
        _updater = updater;
        _pathProvider = pathProvider;
        _fileSystem = fileSystem;
    }

    public void InstallUpdateIfNeeded(bool restart)
    {
        // No pending item, or a recorded path whose file is gone, means nothing is installed and
        // no script is written.
        if (_updater.ItemToInstallPath == null || !_fileSystem.File.Exists(_updater.ItemToInstallPath))
        {
            return;
        }

        // The script is written next to the updates as belvara-updater plus the platform extension.
        var installerScriptPath = Path.Combine(_pathProvider.UpdatesDir,
            UpdateScriptName + _installer.InstallerScriptExtension);

        _installer.Install(installerScriptPath, _updater.ItemToInstallPath, restart);
    }
}
