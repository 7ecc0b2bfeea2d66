/*
 * Models an environment file read from JSON: its id, its name and the variables under "values".
 * Each variable has a key, which defaults to empty, plus an optional value and an optional type
 * string.
 */
using System.Text.Json.Serialization;
#nullable enable

namespace Belvara.Importer.Postman.Models;

/// <summary>
/// An environment file: a name and its variables.
/// </summary>
internal class Environment
{
    [JsonPropertyName("id")]
    public string? Id { get; set; }

    [JsonPropertyName("name")]
    public string? Name { get; set; }

    [JsonPropertyName("values")]
    public List<EnvironmentVariable>? Variables { get; set; }
}

internal class EnvironmentVariable
{
    [JsonPropertyName("key")]
    public string Key { get; set; } = string.Empty;

    [JsonPropertyName("value")]
    public string? Value { get; set; }

    /// <summary>
    /// "default" or "secret".
    /// </summary>
    [JsonPropertyName("type")]
    public string? Type { get; set; }

    /// <summary>
    /// Only the exact lowercase "secret" marks a secret, and a missing or different type counts as
    /// not secret. JsonIgnore keeps this computed flag out of the JSON.
    /// </summary>
    [JsonIgnore]
    public bool IsSecret => Type == "secret";
}
