/*
 * Holds one request's authentication block as read from JSON. Each property binds to the key named
 * in its attribute, and a key missing from the input leaves its property null.
 */
using System.Text.Json.Serialization;

namespace Belvara.Importer.Insomnia.Models;

/// <summary>
/// A request's authentication; which members are set depends on Type.
/// </summary>
internal class Authentication
{
  [JsonPropertyName("type")]
  public string? Type { get; set; }

  [JsonPropertyName("username")]
  public string? Username { get; set; }

  [JsonPropertyName("password")]
  public string? Password { get; set; }

  [JsonPropertyName("key")]
  public string? Key { get; set; }

  [JsonPropertyName("value")]
  public string? Value { get; set; }

  [JsonPropertyName("token")]
  public string? Token { get; set; }

  [JsonPropertyName("prefix")]
  public string? Prefix { get; set; }

  [JsonPropertyName("scope")]
  public string? Scope { get; set; }

  [JsonPropertyName("accessTokenUrl")]
  public string? AccessTokenUrl { get; set; }

  [JsonPropertyName("authorizationUrl")]
  public string? AuthorizationUrl { get; set; }

  [JsonPropertyName("grantType")]
  public string? GrantType { get; set; }

  [JsonPropertyName("clientId")]
  public string? ClientId { get; set; }

  [JsonPropertyName("clientSecret")]
  public string? ClientSecret { get; set; }

  [JsonPropertyName("redirectUrl")]
  public string? RedirectUrl { get; set; }

  /// <summary>
  /// Not nullable, so an absent key and an explicit false both read as false.
  /// </summary>
  [JsonPropertyName("credentialsInBody")]
  public bool CredentialsInBody { get; set; }
}
