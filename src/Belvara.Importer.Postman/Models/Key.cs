/*
 * Holds the src value as an untyped object, so it accepts any JSON shape.
 */
using System.Text.Json.Serialization;

#nullable enable

namespace Belvara.Importer.Postman.Models;

internal class Key
{
    [JsonPropertyName("src")]
    public object? Src { get; set; }
}
