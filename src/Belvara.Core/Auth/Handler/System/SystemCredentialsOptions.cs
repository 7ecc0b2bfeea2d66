namespace Belvara.Core.Auth.Handler.System
{
    /// <summary>
    /// System credentials take no settings.
    /// </summary>
    public record SystemCredentialsOptions;
}
