using Belvara.Common.Exceptions;

namespace Belvara.Core.Exceptions
{
    /// <summary>
    /// This exception is used when a precondition for authenticating agains a Google service account is not met.
    /// It typically indicates an issue with the configuration or credentials required for successful authentication.
    /// </summary>
    public class GoogleServiceAccountAuthPreconditionFailedException : BelvaraException
    {
        /// <summary>
        /// The caller supplies both the log message and the localized template with its arguments.
        /// </summary>
        public GoogleServiceAccountAuthPreconditionFailedException(
            string message,
            string localizedMessageTemplate,
            params object[] args
        )
                : base(message, localizedMessageTemplate, args)
        {
        }
    }
}
