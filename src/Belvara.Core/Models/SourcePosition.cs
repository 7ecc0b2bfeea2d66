namespace Belvara.Core.Models;

/// <summary>
/// Zero-based line and column in a source text.
/// </summary>
public record SourcePosition(int Line, int Column);
