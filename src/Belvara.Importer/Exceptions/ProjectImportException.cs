/*
 * Wraps any failure during a named importer's run, pairing a localized user message with the
 * importer name.
 */
using Belvara.Common.Exceptions;
using Belvara.Importer.Resources;

namespace Belvara.Importer.Exceptions;

public class ProjectImportException : BelvaraException
{
    public ProjectImportException(string importerName, Exception ex)
        : base(ex, userMessage: Strings.Exceptions_ImportFailed, message: $"Failed to import with importer {importerName}")
    {
    }
}
