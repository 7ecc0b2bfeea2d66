/*
 * Code text and a position within it, used to query meta information.
 */
using Belvara.Core.Models;

namespace Belvara.UI.Models.Suggestions;

public class GetCodeMetaInfosRequest
{
  public SourcePosition Position { get; set; }
  public string Code { get; set; } = string.Empty;
}
