/*
 * Raised when a target file already exists, for example an environment's .krenv file; the path is
 * given to both messages.
 */
using Belvara.Common.Exceptions;

namespace Belvara.Core.Exceptions
{
    public class FileAlreadyExistsException : BelvaraException
    {
        public FileAlreadyExistsException(string path)
             : base("The file " + path + " already exists", Belvara.Core.Resources.Strings.Exceptions_FileAlreadyExists, path)
        {
        }
    }
}
