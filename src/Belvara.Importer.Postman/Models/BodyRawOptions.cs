/*
 * Raw-body language tag, which OperationResolver maps to a content type.
 */
using System.Text.Json.Serialization;

namespace Belvara.Importer.Postman.Models;

internal class BodyRawOptions
{
    [JsonPropertyName("language")]
    public string Language { get; set; }
}
