/*
 * A stored import stream: the same fields as CreateImportStreamModel plus its Id, with
 * importer-specific options kept as raw JSON.
 */
using Newtonsoft.Json.Linq;

namespace Belvara.UI.Models.ImportStreams;

public class ImportStream
{
  public Guid Id { get; set; }

  public string Name { get; set; } = string.Empty;

  public string ImporterName { get; set; } = string.Empty;

  public bool CreateMissingOperations { get; set; }

  public string? CreateMissingOperationsDirectory { get; set; }

  public string? TrimOperationsDirectoryPrefix { get; set; }

  public JRaw? Options { get; set; }
}
