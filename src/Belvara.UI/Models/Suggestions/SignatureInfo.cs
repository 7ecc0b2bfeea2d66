/*
 * Signature help: the signature text, optional documentation and parameters, and the index of the
 * active parameter.
 */
namespace Belvara.UI.Models.Suggestions;

public class SignatureInfo
{
  public string Signature { get; set; } = string.Empty;
  public string? Documentation { get; set; }
  public IReadOnlyCollection<SuggestionFunctionParameter>? Parameters { get; set; }
  public int ActiveParameter { get; set; }
}
