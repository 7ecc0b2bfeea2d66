/*
 * Receives exceptions to report; the argument may be null.
 */
using System;

namespace Belvara.Data.Exceptions;

public interface IExceptionHandler
{
    void HandleException(Exception? ex);
}
