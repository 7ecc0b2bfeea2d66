namespace Belvara.Core.Auth.Handler.Common;

public partial class TokenAuthState
{
    public string? AccessToken { get; set; }
    public string? IdToken { get; set; }
    public string? RefreshToken { get; set; }
    public DateTime? Expiry { get; set; }
    /// <summary>
    /// Empty rather than null when no error is set.
    /// </summary>
    public string ErrorDescription { get; set; } = string.Empty;
    public AuthTokenType ApiTokenType { get; set; }
}
