/*
 * Wraps the error from a certificate, naming the certificate and its path. The ! only quiets
 * nullable warnings, so a null path still reaches the base.
 */
using Belvara.Common.Exceptions;
using System;

namespace Belvara.Core.Exceptions
{
    public class InvalidCertificateException : BelvaraException
    {
        public InvalidCertificateException(Exception inner, string certName, string? path)
            : base(inner, "Invalid certificate " + certName + " at path " + path, Belvara.Core.Resources.Strings.Exceptions_Certificate_InvalidCertificate, certName, path!)
        {
        }
    }
}
