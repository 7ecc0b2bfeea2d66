/*
 * An inlay hint: text to show at a source position.
 */
using Belvara.Core.Models;

namespace Belvara.UI.Models.Suggestions;

public class CodeInlayHint
{
  public SourcePosition Position { get; init; }
  public string Text { get; init; } = string.Empty;
}
