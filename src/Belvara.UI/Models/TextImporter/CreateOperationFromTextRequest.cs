/*
 * Text to turn into an operation at Path, using the named importer.
 */
namespace Belvara.UI.Models.TextImporter;

public class CreateOperationFromTextRequest
{
  public string Text { get; set; } = string.Empty;

  public string ImporterName { get; set; } = string.Empty;

  public string Path { get; set; } = string.Empty;
}
