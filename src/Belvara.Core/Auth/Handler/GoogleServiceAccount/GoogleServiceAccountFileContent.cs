/*
 * Shape for reading a Google service account JSON key with System.Text.Json. Each property maps to
 * the snake_case key in its attribute and is an empty string when that key is absent.
 * ServiceAccountType holds the type value of such a key.
 */
using System.Text.Json.Serialization;

namespace Belvara.Core.Auth.Handler.GoogleServiceAccount;

internal class GoogleServiceAccountFileContent
{
    // ReSharper disable once IdentifierTypo
    internal const string ServiceAccountType = "service_account";

    [JsonPropertyName("type")]
    public string Type { get; set; } = string.Empty;

    [JsonPropertyName("private_key_id")]
    public string PrivateKeyId { get; set; } = string.Empty;

    [JsonPropertyName("private_key")]
    public string PrivateKey { get; set; } = string.Empty;

    [JsonPropertyName("client_email")]
    public string ClientEmail { get; set; } = string.Empty;

    [JsonPropertyName("token_uri")]
    public string TokenUri { get; set; } = string.Empty;
}
