/*
 * Per-request options read from protocolProfileBehavior. Both flags are nullable, so an absent key
 * stays null rather than false.
 */
using System.Text.Json.Serialization;
#nullable enable

namespace Belvara.Importer.Postman.Models;

internal class ItemOptions
{
    [JsonPropertyName("followRedirects")]
    public bool? FollowRedirects { get; set; }

    [JsonPropertyName("strictSSL")]
    public bool? StrictSsl { get; set; }
}
