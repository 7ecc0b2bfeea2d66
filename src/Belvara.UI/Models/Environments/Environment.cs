/*
 * An environment as the UI sees it, with its content strings and suggestions. Id defaults to a new
 * Guid, so a fresh instance never has an all-zero id. The class name matches System.Environment,
 * so code using both must qualify one of them.
 */
using Belvara.UI.Models.Suggestions;
using System.Diagnostics.CodeAnalysis;

namespace Belvara.UI.Models.Environments;

[SuppressMessage("ReSharper", "CollectionNeverUpdated.Global", Justification = "This is a contract for the UI, not settable")]
public class Environment
{
  public Guid Id { get; set; } = Guid.NewGuid();
  public string Name { get; set; } = string.Empty;
  public string Color { get; set; } = string.Empty;
  public string GlobalContent { get; set; } = string.Empty;
  public string UserContent { get; set; } = string.Empty;
  public string MergedContent { get; set; } = string.Empty;

  public List<Suggestion> Suggestions { get; set; } = [];
}
