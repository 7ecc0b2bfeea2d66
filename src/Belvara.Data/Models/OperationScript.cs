/*
 * Holds a mutable script with source and content. The internal constructor copies both values from
 * any IOperationScript into this concrete type.
 */
using Belvara.Data.Api.Models;

namespace Belvara.Data.Models;

public class OperationScript : IOperationScript
{
    public OperationScript()
    {
    }

    internal OperationScript(IOperationScript other)
    {
        Src = other.Src;
        Content = other.Content;
    }

    public string Src { get; set; }
    public string Content { get; set; }
}
