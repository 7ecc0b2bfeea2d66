/*
 * Raised when no environment matches a name. A null name becomes an empty localized argument, and
 * the CLI exit code is set to EnvironmentNotFound.
 */
using Belvara.Common;
using Belvara.Common.Exceptions;
using Belvara.Core.Resources;

namespace Belvara.Core.Exceptions
{
    public class EnvironmentNotFoundException : BelvaraException
    {
        public EnvironmentNotFoundException(string name)
            : base("Environment " + name + " not found", Strings.Exceptions_EnvironmentNotFound, name is null ? string.Empty : name)
        {
            this.CliExitCode = ExitCodes.EnvironmentNotFound;
        }
    }
}
