namespace Belvara.Core.Auth.Handler.Basic;

public partial class BasicAuthHandler : IAuthHandler<BasicAuthOptions, BasicAuthState>
{
    public const string ProviderName = "basic";
}
