/*
 * The Windows updater writes a .cmd script that waits for this process to exit, runs the
 * downloaded MSI through msiexec, deletes it and can restart the app. The script is launched
 * directly and hidden, without the shell.
 */
using Belvara.Data.Api.FileSystem;
using System.Diagnostics;
using System.IO.Abstractions;

using System.Diagnostics.CodeAnalysis;

namespace Belvara.Core.Updater;

public class AutoUpdateInstallerWindows : IAutoUpdateInstaller
{
    private readonly IFileSystem _fileSystem;

    public AutoUpdateInstallerWindows(IFileSystem fileSystem)
    {
        _fileSystem = fileSystem;
    }

    public string InstallerScriptExtension => ".cmd";

    public void Install(string installerScriptPath, string installerPath, bool restartApp)
    {
        var updateScript = BuildScript(installerPath, restartApp);

        _fileSystem.File.WriteAllText(installerScriptPath, updateScript);

        // Start in background without window
        var startInfo = new ProcessStartInfo
        {
            FileName = installerScriptPath,
            WindowStyle = ProcessWindowStyle.Hidden,
            UseShellExecute = false,
            CreateNoWindow = true,
        };

        Process.Start(startInfo);
    }

    private string BuildScript(string installerPath, bool restartApp)
    {
        var restartScript = restartApp ? GetRestartScript() : string.Empty;

        // tasklist piped into findstr with \< and \> matches the process id as a whole word.
        // Errorlevel 0 means the process still runs, so the script waits a second and loops. On
        // the 90th pass it jumps past the install to :afterinstall.
        return $@"
@echo off

set /A counter=0
setlocal ENABLEDELAYEDEXPANSION
:loop
set /A counter=!counter!+1
if !counter! == 90 (
    goto :afterinstall
)
tasklist | findstr ""\<{Environment.ProcessId}\>"" > nul
if not errorlevel 1 (
    timeout /t 1 > nul
    goto :loop
)
:install
msiexec /i ""{installerPath}"" /qb+
del ""{installerPath}""
{restartScript}
:afterinstall
endlocal
";
    }

    /// <summary>
    /// The restart lines run after del in the same script, from the captured working directory with
    /// the original command line.
    /// </summary>
    private string GetRestartScript()
    {
        var workDir = Environment.CurrentDirectory;
        var commands = Environment.CommandLine;

        return $@"
cd {workDir}
{commands}";
    }
}
