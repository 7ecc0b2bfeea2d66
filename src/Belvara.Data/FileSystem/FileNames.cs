/*
 * Holds the fixed directory names, file names and extensions used to place app data, the global
 * database, the log, the config file and project files on disk.
 */
using System.IO.Abstractions;
using Belvara.Common;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Api.Models;
using Belvara.Data.FileSystem.FileWatcher;
using Microsoft.Extensions.Logging;

namespace Belvara.Data.FileSystem;

/// <summary>
/// Internal, so only this assembly sees these names; GlobalAppData and LocalAppData hold the same
/// value, but only LocalAppData is marked as fixed.
/// </summary>
internal static class DirectoryNames
{
    public const string GlobalAppData = "Belvara";
    public const string LocalAppData = "Belvara"; // do not change
    public const string Updates = "updates"; // do not change
    public const string ExampleProject = "example-project";
    public const string Data = "data";
}

public static class FileNames
{
    public const string Wildcard = "*";
    public const string GlobalDbFilename = "belvara.db";
    public const string LogFilename = "belvara.log";
    public const string ConfigFilename = "belvara.config.json";

    public const string ProjectFileExt = ".krproj";
    public const string OperationFileExt = ".krop";
    public const string OperationCollectionFileExt = ".krcol";
    public const string EnvironmentFileExt = ".krenv";
    public const string DirectorySettingsFileExt = ".krpref";
    public const string ScriptFileExt = ".js";

    /// <summary>
    /// Built from the extension at compile time, so it reads directory.krpref and follows any
    /// change to DirectorySettingsFileExt.
    /// </summary>
    public const string DirectorySettingsFileName = "directory" + DirectorySettingsFileExt;
}
