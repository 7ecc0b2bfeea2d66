/*
 * Wraps the error from opening a project, names the path in both messages, and sets the CLI exit
 * code to ProjectNotFound.
 */
using Belvara.Common;
using Belvara.Common.Exceptions;
using System;

namespace Belvara.Core.Exceptions
{
    public class ProjectNotFoundException : BelvaraException
    {
        public ProjectNotFoundException(string path, Exception inner)
            : base(inner, "Project " + path + " not found.", Belvara.Core.Resources.Strings.Exceptions_ProjectNotFound, path)
        {
            this.CliExitCode = ExitCodes.ProjectNotFound;
        }
    }
}
