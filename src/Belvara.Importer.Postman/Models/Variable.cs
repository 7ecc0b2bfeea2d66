/*
 * Models a variable whose value can be any JSON value and whose type maps to VariableType.
 */
using System.Text.Json.Serialization;
#nullable enable

namespace Belvara.Importer.Postman.Models;

internal class Variable
{
    [JsonPropertyName("key")]
    public string? Key { get; set; }

    /// <summary>
    /// Typed as object, so System.Text.Json yields a JsonElement here, not a CLR primitive.
    /// </summary>
    [JsonPropertyName("value")]
    public object? Value { get; set; }

    [JsonPropertyName("type")]
    public VariableType? Type { get; set; }
}

internal enum VariableType { Any, Boolean, Number, String };
