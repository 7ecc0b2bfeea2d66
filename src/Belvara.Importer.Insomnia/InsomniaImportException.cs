using Belvara.Common.Exceptions;

namespace Belvara.Importer.Insomnia;

/// <summary>Thrown when an insomnia project file cannot be imported.</summary>
public class InsomniaImportException : BelvaraException
{
    /// <summary>Constructor</summary>
    public InsomniaImportException(string message, string localizedMessage) : base(message, localizedMessage) { }
}
