/*
 * Names the two forms of a REST response: Raw and Formatted.
 */
namespace Belvara.Rest.Core.Models;

public enum RestResponseFormat
{
    Raw,
    Formatted
}
