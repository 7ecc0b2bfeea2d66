/*
 * Wraps a certificate failure that involves two paths. Both paths appear in the message and are
 * passed, possibly null, to the localized text.
 */
using Belvara.Common.Exceptions;
using System;

namespace Belvara.Core.Exceptions
{
    public class InvalidCertificatesException : BelvaraException
    {
        public InvalidCertificatesException(Exception inner, string certName, string? path1, string? path2)
            : base(inner, $"Invalid certificate {certName} at paths {path1} and {path2}", Belvara.Core.Resources.Strings.Exceptions_Certificate_InvalidCertificates, certName, path1!, path2!)
        {
        }
    }
}
