/*
 * Raised when a directory already exists; the path appears in the English message and is passed as
 * the localized argument.
 */
using Belvara.Common.Exceptions;

namespace Belvara.Core.Exceptions
{
    public class DirectoryAlreadyExistsException : BelvaraException
    {
        public DirectoryAlreadyExistsException(string path)
            : base($"The directory {path} already exists", Belvara.Core.Resources.Strings.Exceptions_DirectoryAlreadyExists, path)
        {
        }
    }
}
