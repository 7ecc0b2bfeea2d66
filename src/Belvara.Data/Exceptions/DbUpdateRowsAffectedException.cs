/*
 * Signals that an update changed a different number of rows than expected and carries both counts;
 * because it derives from DbUpdateException, handlers for that type also catch it.
 */
using Microsoft.EntityFrameworkCore;

namespace Belvara.Data.Exceptions;

public class DbUpdateRowsAffectedException : DbUpdateException
{
    internal DbUpdateRowsAffectedException(int expectedCount, int affectedCount) 
        : base($"Update expected to affect {expectedCount} rows, but affected {affectedCount} rows")
    {
        ExpectedCount = expectedCount;
        AffectedCount = affectedCount;
    }

    public int ExpectedCount { get; }
    
    public int AffectedCount { get; }
}
