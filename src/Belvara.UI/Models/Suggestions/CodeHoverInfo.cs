/*
 * Hover result for code: the matching suggestion, if any, and the source range it covers.
 */
using Belvara.Core.Models;

namespace Belvara.UI.Models.Suggestions;

public class CodeHoverInfo
{
  public Suggestion? Suggestion { get; set; }

  public SourceRange Range { get; set; }
}
