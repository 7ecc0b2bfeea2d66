/*
 * Kinds a suggestion can be: object, value or function.
 */
namespace Belvara.UI.Models.Suggestions;

public enum SuggestionType
{
    Object,
    Value,
    Function,
}
