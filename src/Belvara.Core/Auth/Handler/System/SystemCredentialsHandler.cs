using Belvara.Core.Api.Auth;
using Belvara.Core.Auth.Handler.Stateless;

namespace Belvara.Core.Auth.Handler.System
{
    public partial class SystemCredentialsHandler : StatelessAuthHandler<SystemCredentialsOptions>
    {
        /// <summary>
        /// Reports the provider's registered name.
        /// </summary>
        public override string Name => ProviderName;

        /// <summary>
        /// Overrides the base ComputedValue type, because this handler changes the request itself.
        /// </summary>
        public override AuthType AuthType => AuthType.SystemCredentials;
    }
}
