/*
 * Logging options under the section name "Logging". Defaults are Warning level, files on and
 * console off, with RetainedFileCountLimit 3 and FileSizeLimitBytes 1,000,000.
 */
using Microsoft.Extensions.Logging;

namespace Belvara.Core.Configuration;

public class BelvaraLoggingOptions
{
    internal const string SectionName = "Logging";

    public BelvaraLoggingOptions()
    {
        EnableFiles = true;
        Level = LogLevel.Warning;
    }

    public LogLevel Level { get; set; }

    public bool EnableConsole { get; set; }
    public bool EnableFiles { get; set; }

    public int RetainedFileCountLimit { get; set; } = 3;
    public long FileSizeLimitBytes { get; set; } = 1_000_000;
}
