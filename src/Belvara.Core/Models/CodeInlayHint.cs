namespace Belvara.Core.Models;

/// <summary>
/// Text shown inline before the given position, e.g. a parameter name.
/// </summary>
public record CodeInlayHint(string Text, SourcePosition Position);
