namespace Belvara.Core.Auth.Handler.OpenIdConnect;

public partial class OpenIdConnectHandler
{
    public const string ProviderName = "oidc";

    /// <summary>
    /// Start of the message OidcClient throws when the discovery document cannot be loaded.
    /// </summary>
    private const string ErrorLoadingDiscoveryDocumentPrefix = "Error loading discovery document";
}
