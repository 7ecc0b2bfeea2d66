/*
 * Represents an operation collection extended with its member operation entries and the directory
 * path it is read from.
 */
using System.Collections.Generic;

namespace Belvara.Data.Models;

public class OperationCollectionWithDetails : OperationCollection
{
    public List<OperationCollectionOperation> OperationDetails { get; set; } = new();

    public string DirectoryPath { get; set; } = string.Empty;
}
