/*
 * A function parameter in a suggestion: name, friendly type name, signature text, whether it is
 * optional, and optional documentation.
 */
namespace Belvara.UI.Models.Suggestions;

public class SuggestionFunctionParameter
{
  public string Name { get; init; } = string.Empty;
  public string TypeFriendlyName { get; init; } = string.Empty;
  public string Signature { get; init; } = string.Empty;
  public bool IsOptional { get; init; }
  public string? Documentation { get; init; }
}
