using System;

namespace Belvara.Core.Exceptions
{
    /// <summary>
    /// Not an BelvaraException, so it carries no localized user-facing text.
    /// </summary>
    public class CryptographyException : Exception
    {
        internal CryptographyException(Exception e)
            : base("Exception during cryptographic operation", e)
        {
        }
    }
}
