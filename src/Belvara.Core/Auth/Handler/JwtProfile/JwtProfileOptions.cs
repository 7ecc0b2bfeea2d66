/*
 * Settings for a JWT profile handler, mostly nullable strings for claims and endpoints.
 */
namespace Belvara.Core.Auth.Handler.JwtProfile;

public record JwtProfileOptions
{
    public string? KeyId { get; set; }
    public string? Issuer { get; set; }
    public string? Subject { get; set; }
    public string? Audience { get; set; }
    public string? Scope { get; set; }
    /// <summary>
    /// Defaults to 60 when unset, and SigningKey defaults to empty rather than null.
    /// </summary>
    public int ExpiryDeltaSeconds { get; set; } = 60;
    public string SigningKey { get; set; } = string.Empty;
    public string? IdpIssuer { get; set; }
    public string? TokenEndpoint { get; set; }
}
