/*
 * An untyped certificate definition: a generated id, a name, a type, and options serialized under
 * the JSON name "options".
 */
using System;
using System.Text.Json.Serialization;
using Belvara.Data.Api.Models;

namespace Belvara.Data.Models;

public class Certificate : ICertificate
{
    public Guid Id { get; set; } = Guid.NewGuid();

    public string Name { get; set; } = string.Empty;
    public string Type { get; set; } = string.Empty;

    [JsonPropertyName("options")]
    public virtual object RawOptions { get; set; } = new();
}
