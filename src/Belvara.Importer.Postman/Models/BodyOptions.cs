/*
 * Body options; only the raw-body settings are read from JSON.
 */
using System.Text.Json.Serialization;

namespace Belvara.Importer.Postman.Models;

internal class BodyOptions
{
    [JsonPropertyName("raw")]
    public BodyRawOptions Raw { get; set; }
}
