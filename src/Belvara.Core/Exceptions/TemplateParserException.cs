/*
 * Raised when a Scriban template fails to parse; all parser messages form the exception message,
 * which is also copied to Details.
 */
using Belvara.Common;
using Belvara.Common.Exceptions;
using Scriban;
using System.Linq;

namespace Belvara.Core.Exceptions
{
    public class TemplateParserException : BelvaraException
    {
        public TemplateParserException(LogMessageBag errorMessages)
            : base(FormatMessages(errorMessages), Belvara.Core.Resources.Strings.Exceptions_InvalidScribanTemplate)
        {
            Details = Message;
        }

        /// <summary>
        /// Produces a header line followed by one line per message, so two errors give three lines.
        /// An empty bag leaves only the header and a trailing newline.
        /// </summary>
        static string FormatMessages(LogMessageBag errorMessages)
            => $"Error parsing template{System.Environment.NewLine}"
            + string.Join(System.Environment.NewLine, errorMessages.Select(x => x.ToString()));
    }
}
