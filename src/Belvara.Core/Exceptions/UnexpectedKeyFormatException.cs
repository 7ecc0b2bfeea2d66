/*
 * Uses the same text for the English message and the localized one.
 */
using Belvara.Common.Exceptions;

namespace Belvara.Core.Exceptions
{
    public class UnexpectedKeyFormatException : BelvaraException
    {
        public UnexpectedKeyFormatException(string msg) : base(msg, msg)
        {
        }
    }
}
