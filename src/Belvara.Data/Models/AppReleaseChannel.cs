/*
 * Release channels, serialized to and from JSON by member name.
 */
using System.Text.Json.Serialization;

namespace Belvara.Data.Models;

[JsonConverter(typeof(JsonStringEnumConverter<AppReleaseChannel>))]
public enum AppReleaseChannel
{
    Stable,
    Beta,
    Alpha
}
