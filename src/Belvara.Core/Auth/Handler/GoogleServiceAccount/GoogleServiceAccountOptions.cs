/*
 * Options naming a service account file and a scope; both may be null.
 */
namespace Belvara.Core.Auth.Handler.GoogleServiceAccount;

public record GoogleServiceAccountOptions
{
    public string? File { get; set; }
    public string? Scope { get; set; }
}
