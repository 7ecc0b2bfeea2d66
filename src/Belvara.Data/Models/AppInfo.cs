/*
 * Holds state for one installation. The installation id is generated when the object is built, and
 * the installed version and both install dates default to the UTC time at that moment. It also
 * keeps the release channel and theme, encrypted token strings, user-message and tour progress, a
 * telemetry flag and a Unique flag.
 */
using System;
using Microsoft.EntityFrameworkCore;

namespace Belvara.Data.Models;

public class AppInfo
{
    public int Id { get; set; }

    public Guid InstallationId { get; set; } = Guid.NewGuid();
    public string InstalledVersion { get; set; } = string.Empty;

    public DateTime InstallationDate { get; set; } = DateTime.UtcNow;
    public DateTime VersionInstallationDate { get; set; } = DateTime.UtcNow;

    public AppReleaseChannel ReleaseChannel { get; set; }
    public AppTheme Theme { get; set; }

    /// <summary>
    /// Both token properties stay null until a value is assigned.
    /// </summary>
    public string? EncryptedAccessToken { get; set; }
    public string? EncryptedRefreshToken { get; set; }

    public long LastShownUserMessageId { get; set; }
    public bool HasTakenTour { get; set; }

    public bool TelemetryEnabled { get; set; } = true;
    
    public bool Unique { get; set; } = true;
}
