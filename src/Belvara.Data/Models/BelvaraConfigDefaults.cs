namespace Belvara.Data.Models;

public static class BelvaraConfigDefaults
{
    /// <summary>
    /// Mutable process-wide defaults used when BelvaraConfig instances are initialised.
    /// </summary>
    public static bool DisableFileWatchers { get; set; }
    public static bool DisableTelemetry { get; set; }
    public static bool DisableBackgroundJobs { get; set; }
}
