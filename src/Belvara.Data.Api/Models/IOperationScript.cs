/*
 * A script given as Src or as inline Content; either may be null.
 */
namespace Belvara.Data.Api.Models;

public interface IOperationScript
{
    string? Src { get; set; }
    string? Content { get; set; }
}
