/*
 * Wraps a failed load of the OIDC discovery document, reusing the inner exception's message as
 * both the English message and Details.
 */
using Belvara.Common.Exceptions;
using System;

namespace Belvara.Core.Exceptions
{
    public class OidcDiscoveryDocumentLoadException : BelvaraException
    {
        public OidcDiscoveryDocumentLoadException(Exception innerEx)
            : base(innerEx, innerEx.Message, Belvara.Core.Resources.Strings.Exceptions_Auth_Oidc_DiscoveryDocumentLoadFailed)
        {
            this.Details = innerEx.Message;
        }
    }
}
