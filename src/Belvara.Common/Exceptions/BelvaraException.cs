/*
 * Base exception that carries a technical message and a separately formatted user-facing message,
 * plus CLI exit code, help flag, details and suggested actions for subclasses to set.
 */
using System.Globalization;

namespace Belvara.Common.Exceptions;

public class BelvaraException : Exception
{
    private static readonly IReadOnlyCollection<BelvaraExceptionAction> NoActions = [];

    public BelvaraException(string message, string userMessage, params object[] args)
        : base(message)
    {
        // The user message goes through string.Format with the current culture only when arguments
        // are given, so braces in a message without arguments stay literal.
        LocalizedMessage = Format(userMessage, args);
    }

    public BelvaraException(Exception innerException, string message, string userMessage, params object[] args)
        : base(message, innerException)
    {
        LocalizedMessage = Format(userMessage, args);
    }

    public string LocalizedMessage { get; }

    public string? Details { get; protected set; }

    /// <summary>
    /// Defaults to UnknownError unless a subclass sets it.
    /// </summary>
    public ExitCodes CliExitCode { get; protected set; } = ExitCodes.UnknownError;

    public bool ShowCliHelp { get; protected set; }

    /// <summary>
    /// Shares one empty collection unless a subclass overrides this property.
    /// </summary>
    public virtual IReadOnlyCollection<BelvaraExceptionAction> Actions => NoActions;

    private static string Format(string userMessage, object[] args)
        => args.Length == 0 ? userMessage : string.Format(CultureInfo.CurrentCulture, userMessage, args);
}
