/*
 * Input for a new import stream: name, importer, whether missing operations are created and in
 * which directory, a directory prefix to trim, and importer options as raw JSON.
 */
using Newtonsoft.Json.Linq;

namespace Belvara.UI.Models.ImportStreams;

public class CreateImportStreamModel
{
  public string Name { get; set; } = string.Empty;
  public string ImporterName { get; set; } = string.Empty;
  public bool CreateMissingOperations { get; set; }
  public string? CreateMissingOperationsDirectory { get; set; }
  public string? TrimOperationsDirectoryPrefix { get; set; }
  public JRaw? Options { get; set; }
}
