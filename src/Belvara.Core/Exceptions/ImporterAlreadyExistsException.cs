/*
 * Raised when an importer name is already taken; the name fills the English message and the
 * localized text.
 */
using Belvara.Common.Exceptions;

namespace Belvara.Core.Exceptions
{
    public class ImporterAlreadyExistsException : BelvaraException
    {
        public ImporterAlreadyExistsException(string name)
            : base("The importer " + name + " already exists", Belvara.Core.Resources.Strings.Exceptions_ImporterAlreadyExists, name)
        {
        }
    }
}
