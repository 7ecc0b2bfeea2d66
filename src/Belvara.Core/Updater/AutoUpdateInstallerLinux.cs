/*
 * Applies a tar-archive update on Linux by writing a bash script and starting it with nohup. The
 * script waits for this process to end, extracts the archive, deletes it and can re-run the
 * original command line.
 */
using Belvara.Data.Api.FileSystem;
using System.Diagnostics;
using System.IO.Abstractions;

using System.Diagnostics.CodeAnalysis;

namespace Belvara.Core.Updater;

public class AutoUpdateInstallerLinux : IAutoUpdateInstaller
{
    private readonly IFileSystem _fileSystem;

    public AutoUpdateInstallerLinux(IFileSystem fileSystem)
    {
        _fileSystem = fileSystem;
    }

    public string InstallerScriptExtension => ".sh";

    public void Install(string installerScriptPath, string installerPath, bool restartApp)
    {
        var updateScript = BuildScript(installerPath, restartApp);

        _fileSystem.File.WriteAllText(installerScriptPath, updateScript);
        // 0b111_000_000 is octal 700 in Unix mode bits, which gives the owner execute rights so
        // nohup can run the script directly.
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
    /// Wraps the value in single quotes and turns each ' into '\'' so the shell reads it literally,
    /// e.g. it's becomes 'it'\''s'.
    /// </summary>
    private static string QuoteForShell(string? value)
        => "'" + value?.Replace("'", "'\\''") + "'";

    private string BuildScript(string installerPath, bool restartApp)
    {
        var restartScript = restartApp ? GetRestartScript() : string.Empty;

        // The loop polls for the current process id once a second, and after 90 polls the script
        // exits with 99 without extracting anything.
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
tar -x -f {QuoteForShell(installerPath)} -C {QuoteForShell(Path.GetDirectoryName(GetAppPath()))}
rm {QuoteForShell(installerPath)}
{restartScript}";
    }

    private string GetRestartScript()
    {
        var workDir = Environment.CurrentDirectory;
        var commands = Environment.CommandLine;

        return $@"cd {QuoteForShell(workDir)}
{commands}";
    }

    /// <summary>
    /// For a base directory such as /opt/app/, the trailing separator makes GetDirectoryName return
    /// /opt/app, so tar extracts into the app folder itself.
    /// </summary>
    private string GetAppPath() => AppContext.BaseDirectory is { Length: > 0 } path ? path : Environment.CurrentDirectory;
}
