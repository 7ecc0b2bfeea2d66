/*
 * Describes one parameter of a suggested function; its string members default to empty, and
 * Documentation stays null unless set.
 */
namespace Belvara.Core.Models;

public class SuggestionFunctionParameter
{
    public string Name { get; internal init; } = string.Empty;

    public string TypeFriendlyName { get; internal init; } = string.Empty;

    public string Signature { get; internal init; } = string.Empty;

    public bool IsOptional { get; internal init; }

    public string? Documentation { get; internal init; }
}
