/*
 * Describes an update feed as a list of downloadable items, each with a version, platform,
 * architecture, file name, link, signature and size.
 */
using System.Runtime.InteropServices;
using System.Text.Json.Serialization;
using Semver;

namespace Belvara.Core.Models;

public class AppCast
{
    public List<AppCastItem> Items { get; set; } = new();
}

public class AppCastItem
{
    private string _version = string.Empty;
    public string Version
    {
        get => _version;
        set
        {
            _version = value;
            // Setting Version reparses SemanticVersion straight away using the lenient Any style,
            // so a string that cannot be parsed makes the setter throw.
            SemanticVersion = SemVersion.Parse(_version, SemVersionStyles.Any);
        }
    }

    [JsonIgnore]
    public OSPlatform Platform { get; set; } = OSPlatform.Windows;
    /// <summary>
    /// JSON skips Platform itself; this string carries it under the name "Platform" and rebuilds
    /// the OSPlatform when it is read.
    /// </summary>
    [JsonPropertyName("Platform")]
    public string PlatformName
    {
        get => Platform.ToString(); 
        set => Platform = OSPlatform.Create(value);
    }

    public Architecture Architecture { get; set; } = Architecture.X64;
    public string Filename { get; set; } = string.Empty;
    public string DownloadLink{ get; set; } = string.Empty;

    public byte[] Signature { get; set; } = Array.Empty<byte>();

    [JsonIgnore]
    public SemVersion SemanticVersion { get; private set; } = SemVersion.ParsedFrom(0, 0, 1, "DEV");
    public long DownloadSize { get; set; }
}
