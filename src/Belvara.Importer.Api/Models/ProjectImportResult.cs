/*
 * Holds one import's output: the root of the directory tree plus the environments and auth
 * configurations read with it.
 */
using Belvara.Data.Models;

namespace Belvara.Importer.Api.Models;

public class ProjectImportResult
{
    /// <summary>
    /// Starts as null behind null!, so it stays null until an importer assigns it.
    /// </summary>
    public DirectoryImport RootDirectory { get; set; } = null!;
    public List<Data.Models.Environment> Environments { get; set; } = [];
    public List<AuthConfig> AuthConfigs { get; set; } = [];
}
