/*
 * Wraps a file read failure; the path and the inner message are the format arguments.
 */
using Belvara.Common.Resources;

namespace Belvara.Common.Exceptions;

public class CannotReadFileException(string path, Exception innerException)
    : BelvaraException(innerException, "Cannot read file " + path, Strings.Exceptions_CannotReadFile, path, innerException.Message);
