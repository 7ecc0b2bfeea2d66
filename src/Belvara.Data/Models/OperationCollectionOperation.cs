/*
 * Represents an Operation listed inside an operation collection, with its collection-relative path
 * without extension and a flag for failing to load.
 */
using Belvara.Data.Api.Models;

namespace Belvara.Data.Models;

public class OperationCollectionOperation : Operation
{
    public string CollectionRelativePathWithoutExtension { get; set; } = string.Empty;

    public OperationCollectionOperation()
    {
    }

    public OperationCollectionOperation(IOperation operation) : base(operation)
    {
    }

    public bool FailedToLoad { get; set; }
}
