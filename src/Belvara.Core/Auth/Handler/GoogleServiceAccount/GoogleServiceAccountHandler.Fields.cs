using Belvara.Core.Auth.Handler.Common;

namespace Belvara.Core.Auth.Handler.GoogleServiceAccount;

public partial class GoogleServiceAccountHandler : IAuthHandler<GoogleServiceAccountOptions, TokenAuthState>
{
    public const string ProviderName = "google-service-account";
}
