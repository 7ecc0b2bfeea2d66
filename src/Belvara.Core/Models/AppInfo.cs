/*
 * Immutable snapshot of app settings and host details: settings properties can be set only by
 * initializers inside this assembly, while the OS and runtime properties have no setter and are
 * read once when each instance is built.
 */
using System.Runtime.InteropServices;
using Belvara.Data.Models;

namespace Belvara.Core.Models;

public record AppInfo
{
    public Guid InstallationId { get; internal init; }

    public string InstalledVersion { get; internal init; } = string.Empty;

    public AppReleaseChannel ReleaseChannel { get; internal init; }

    public AppLaunchInfo LaunchInfo { get; internal init; }

    public bool TelemetryEnabled { get; internal init; }

    public AppTheme Theme { get; internal init; }

    /// <summary>
    /// Defaults to an empty account object, so it is null only when an initializer sets it to null.
    /// </summary>
    public AccountInfo? AccountInfo { get; internal init; } = new();

    public IReadOnlyCollection<char> InvalidPathChars { get; } = Path.GetInvalidPathChars();

    public IReadOnlyCollection<char> InvalidFileNameChars { get; } = Path.GetInvalidFileNameChars();

    public string OSDescription { get; } = RuntimeInformation.OSDescription;

    public OperatingSystem OSVersion { get; } = System.Environment.OSVersion;

    public Architecture OSArch { get; } = RuntimeInformation.OSArchitecture;

    public Architecture ProcessArch { get; } = RuntimeInformation.ProcessArchitecture;

    public string RuntimeIdentifier { get; } = RuntimeInformation.RuntimeIdentifier;

    public long LastShownUserMessageId { get; internal init; }

    public bool HasTakenTour { get; internal init; }
}
