/*
 * An environment with a generated id, a colour and three JSON contents. Only Id, Color and
 * GlobalContent are serialized; Path, Name, UserContent and MergedContent are excluded from JSON.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using Belvara.Data.Api.Models;

namespace Belvara.Data.Models;

public class Environment : IEnvironment
{
    public Guid Id { get; set; } = Guid.NewGuid();

    [JsonIgnore]
    public string Path { get; set; } = string.Empty;

    [JsonIgnore] 
    public string Name { get; set; } = string.Empty;

    public string Color { get; set; } = string.Empty;

    /// <summary>
    /// A default JsonElement has ValueKind Undefined until content is assigned. The same holds for
    /// UserContent and MergedContent.
    /// </summary>
    public JsonElement GlobalContent { get; set; }

    [JsonIgnore]
    public JsonElement UserContent { get; set; }

    [JsonIgnore]
    public JsonElement MergedContent { get; set; }
}
