/*
 * Raised when no history entry has the given numeric id, which appears in both messages.
 */
using Belvara.Common.Exceptions;
using Belvara.Core.Resources;

namespace Belvara.Core.Exceptions
{
    public class HistoryNotFoundException : BelvaraException
    {
        public HistoryNotFoundException(int id)
            : base($"History with id {id} not found.", Strings.Exceptions_HistoryNotFound, id)
        {
        }
    }
}
