/*
 * Selects an import stream by Id and carries an AllowCache flag for the run.
 */
namespace Belvara.UI.Models.ImportStreams;

public class RunImporterOptions
{
  public Guid Id { get; set; }
  public bool AllowCache { get; set; }
}
