/*
 * Thrown for a variable key that fails validation, with a message naming the key plus a resource
 * string and the key for the base.
 */
using Belvara.Common.Exceptions;
using Belvara.Core.Resources;

namespace Belvara.Core.UserVariables;

public class InvalidVariableKeyException : BelvaraException
{
    public InvalidVariableKeyException(string key)
        : base($"Invalid variable key '{key}'", Strings.Exceptions_InvalidVariableKey, [key])
    {
    }
}
