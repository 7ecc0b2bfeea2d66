using Belvara.Common.Exceptions;
using System;

namespace Belvara.Core.Exceptions
{
    /// <summary>
    /// Exception thrown when a directory can't be deleted due to permission issues or the directory is in use.
    /// </summary>
    public class DirectoryDeleteException : BelvaraException
    {
        /// <summary>
        /// The inner message is used both as the log message and as the localized text.
        /// </summary>
        public DirectoryDeleteException(Exception inner) : base(inner, inner.Message, inner.Message)
        {
        }
    }
}
