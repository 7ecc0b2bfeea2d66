/*
 * A tree node that lists its operations as strings rather than Operation objects.
 */
using System.Collections.Generic;
using Belvara.Data.Api.Models;

namespace Belvara.Data.Models;

public class OperationCollection : OperationTreeNode
{
    public List<string> Operations { get; set; } = [];
}
