/*
 * Wraps a failure to load an operation, keeps the cause as inner exception and passes the same
 * text twice to BelvaraException, with or without the path.
 */
using System;
using Belvara.Common.Exceptions;

namespace Belvara.Data.Exceptions;

public class LoadOperationException : BelvaraException
{
    internal LoadOperationException(Exception innerException)
        : base(innerException, "Could not load operation", "Could not load operation")
    {
    }

    internal LoadOperationException(Exception innerException, string path)
        : base(innerException, "Could not load operation " + path, "Could not load operation " + path)
    {
    }
}
