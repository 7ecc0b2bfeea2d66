/*
 * Describes a completion item's names, documentation, parameters and hover text; only this
 * assembly can set them.
 */
using System.Reflection;

namespace Belvara.Core.Models;

public class Suggestion
{
    public string FullName { get; internal init; } = string.Empty;

    public string Name { get; internal init; } = string.Empty;

    public string ParentName { get; internal init; } = string.Empty;

    public string? Details { get; internal init; }

    public string? Documentation { get; internal init; }

    public bool Deprecated { get; internal init; }

    /// <summary>
    /// Stays null unless set, whereas HoverInfos defaults to an empty collection.
    /// </summary>
    public IReadOnlyCollection<SuggestionFunctionParameter>? Parameters { get; internal init; }

    public IReadOnlyCollection<string> HoverInfos { get; internal init; } = [];

    public SuggestionType Type { get; internal init; }

    /// <summary>
    /// Visible only inside the assembly; holds the reflected method behind the suggestion, if one
    /// is set.
    /// </summary>
    internal MethodInfo? Method { get; init; }
}
