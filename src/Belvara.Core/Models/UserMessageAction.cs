/*
 * Mutable action with a label and an optional URI; the label defaults to empty.
 */
namespace Belvara.Core.Models;

public class UserMessageAction
{
    public string Label { get; set; } = string.Empty;

    public Uri? Url { get; set; }
}
