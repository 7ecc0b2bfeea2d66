/*
 * Wraps a failure to store an operation, keeping the cause as the inner exception.
 */
using System;
using Belvara.Common.Exceptions;

namespace Belvara.Data.Exceptions;

public class StoreOperationException : BelvaraException
{
    internal StoreOperationException(Exception innerException)
        : base(innerException, "Could not store operation", "Could not store operation")
    {
    }
}
