/*
 * Certificate source, held as an untyped object from the JSON.
 */
using System.Text.Json.Serialization;

namespace Belvara.Importer.Postman.Models;

internal class Cert
{
    [JsonPropertyName("src")]
    public object Src { get; set; }
}
