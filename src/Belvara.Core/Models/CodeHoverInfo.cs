/*
 * Pairs a suggestion with the source range it covers; only this assembly can create one.
 */
namespace Belvara.Core.Models;

public class CodeHoverInfo
{
    internal CodeHoverInfo(Suggestion suggestion, SourceRange range)
    {
        this.Suggestion = suggestion;
        this.Range = range;
    }

    public Suggestion Suggestion { get; }

    public SourceRange Range { get; }
}
