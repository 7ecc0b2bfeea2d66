/*
 * The macOS variant of the shell-script updater. Its generated script waits for this process to
 * end, extracts the archive into the folder that holds the .app bundle, touches the bundle,
 * removes the archive and can relaunch the app from the saved command line.
 */
using Belvara.Data.Api.FileSystem;
using System.Diagnostics;
using System.IO.Abstractions;

using System.Diagnostics.CodeAnalysis;

namespace Belvara.Core.Updater;

public class AutoUpdateInstallerMacos : IAutoUpdateInstaller
{
    private const string MacosAppStructure = "/Contents/MacOS/";

    private readonly IFileSystem _fileSystem;

    public AutoUpdateInstallerMacos(IFileSystem fileSystem)
    {
        _fileSystem = fileSystem;
    }

    public string InstallerScriptExtension => ".sh";

    public void Install(string installerScriptPath, string installerPath, bool restartApp)
    {
        var updateScript = BuildScript(installerPath, restartApp);

        _fileSystem.File.WriteAllText(installerScriptPath, updateScript);
        Chmod.Set(installerScriptPath, 0b111_000_000);

        // Start in background without window
        var startInfo = new ProcessStartInfo
        {
            FileName = "nohup",
            ArgumentList = { installerScriptPath },
            CreateNoWindow = true,
            WindowStyle = ProcessWindowStyle.Hidden
        };

        Process.Start(startInfo);
    }

    /// <summary>
    /// Cuts the base directory at the last /Contents/MacOS/, e.g.
    /// /Applications/Belvara.app/Contents/MacOS/ gives /Applications/Belvara.app. No match, or a
    /// match at index 0, falls back to the current directory. AppUpdatedMacosHook reuses this
    /// method.
    /// </summary>
    internal static string GetAppPath()
    {
        var appPath = AppContext.BaseDirectory;
        var appContentsIndex = appPath.LastIndexOf(MacosAppStructure, StringComparison.Ordinal);

        return appContentsIndex <= 0 ? Environment.CurrentDirectory : appPath[..appContentsIndex];
    }

    private static string QuoteForShell(string? value)
        => "'" + value?.Replace("'", "'\\''") + "'";

    private string BuildScript(string installerPath, bool restartApp)
    {
        var restartScript = restartApp ? GetRestartScript() : string.Empty;
        var appPath = GetAppPath();

        // With that example bundle, tar extracts into /Applications, the bundle's parent. The wait
        // for this process gives up with exit 99 after 90 one-second polls.
        return $@"#!/usr/bin/env bash
COUNTER=0;
while ps -p {Environment.ProcessId} > /dev/null;
    do sleep 1;
    COUNTER=$((++COUNTER));
    if [ $COUNTER -eq 90 ]
    then
        exit 99;
    fi;
done;
tar -x -f {QuoteForShell(installerPath)} -C {QuoteForShell(Path.GetDirectoryName(appPath))}
touch {QuoteForShell(appPath)}
rm {QuoteForShell(installerPath)}
{restartScript}";
    }

    /// <summary>
    /// The restart changes to this process's working directory and replays Environment.CommandLine
    /// verbatim.
    /// </summary>
    private string GetRestartScript()
    {
        var workDir = Environment.CurrentDirectory;
        var commands = Environment.CommandLine;

        return $@"cd {QuoteForShell(workDir)}
{commands}";
    }
}
