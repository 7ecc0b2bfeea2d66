/*
 * Workspace resource the converter picks when "_type" equals Type; it adds an optional "scope"
 * string.
 */
using System.Text.Json.Serialization;

namespace Belvara.Importer.Insomnia.Models;

internal class Workspace : Resource
{
    internal const string Type = "workspace";

    [JsonPropertyName("scope")]
    public string? Scope { get; set; }
}
