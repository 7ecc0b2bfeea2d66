/*
 * Supplies fixed application paths, plus helpers for expanding paths and cleaning file names.
 */
using System.Diagnostics.CodeAnalysis;

namespace Belvara.Data.Api.FileSystem;

public interface IPathProvider
{
    string GlobalDbFile { get; }
    string LogFile { get; }
    string UpdatesDir { get; }

    string ExampleProjectDir { get; }
    string CloneRepositoryDir { get; }

    string ConfigurationDir { get; }
    string DataDir { get; }

    string OldMacosConfigurationDir { get; }
    string OldMacosDataDir { get; }

    /// <summary>
    /// NotNullIfNotNull tells nullability analysis that the result is non-null whenever path is
    /// non-null.
    /// </summary>
    [return: NotNullIfNotNull("path")]
    string? ExpandPath(string? path);

    /// <summary>
    /// Same null rule as ExpandPath; the default replacement character is '_'.
    /// </summary>
    [return: NotNullIfNotNull("fileName")]
    string? ReplaceInvalidFileNameCharacters(string? fileName, char replacement = '_');
}
