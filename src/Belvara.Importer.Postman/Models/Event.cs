using System.Text.Json.Serialization;
#nullable enable

namespace Belvara.Importer.Postman.Models;

/// <summary>
/// A script bound to a moment such as "prerequest" or "test".
/// </summary>
internal class Event
{
    [JsonPropertyName("listen")]
    public string Listen { get; set; } = string.Empty;

    [JsonPropertyName("script")]
    public Script? Script { get; set; }
}

internal class Script
{
    /// <summary>
    /// The source, as one string or as a list of lines.
    /// </summary>
    [JsonPropertyName("exec")]
    public Host? Exec { get; set; }
}
