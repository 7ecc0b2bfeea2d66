namespace Belvara.Core.Models;

/// <summary>
/// Range in a source text; both ends are inclusive.
/// </summary>
public record SourceRange(SourcePosition Start, SourcePosition End);
