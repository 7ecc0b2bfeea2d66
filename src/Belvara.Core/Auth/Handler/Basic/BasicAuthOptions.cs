namespace Belvara.Core.Auth.Handler.Basic;

/// <summary>
/// Record equality compares Username and Password, so changing either one invalidates a cached
/// state.
/// </summary>
public record BasicAuthOptions
{
    public string? Username { get; set; }
    public string? Password { get; set; }
}
