/*
 * Input for creating an operation at a path for an invoker, optionally from a template and an
 * import stream.
 */
namespace Belvara.UI.Models.Operations;

public class CreateOperationModel
{
  public string InvokerName { get; set; } = string.Empty;
  public string Path { get; set; } = string.Empty;
  public string? TemplateId { get; set; }
  public Guid? ImportStreamId { get; set; }
}
