/*
 * One suggestion entry: full, short and parent name, optional details, documentation and hover
 * lines, parameters for functions, a kind and a deprecation flag. All of these are init-only.
 */
namespace Belvara.UI.Models.Suggestions;

public class Suggestion
{
  public string FullName { get; init; } = string.Empty;
  public string Name { get; init; } = string.Empty;
  public string? Details { get; init; }
  public string? Documentation { get; init; }
  public bool Deprecated { get; init; }
  public IReadOnlyCollection<string>? HoverInfos { get; init; }
  public IReadOnlyCollection<SuggestionFunctionParameter>? Parameters { get; init; }
  public SuggestionType Type { get; init; }
  public string ParentName { get; init; } = string.Empty;
}
