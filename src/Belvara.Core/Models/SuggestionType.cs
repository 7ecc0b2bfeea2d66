/*
 * Kind of code suggestion: object, value or function.
 */
namespace Belvara.Core.Models
{
    public enum SuggestionType
    {
        Object,
        Value,
        Function,
    }
}
