/*
 * Handles static auth by copying the configured value into the state and marking it initialized,
 * which makes the state valid.
 */
using System;
using System.Threading.Tasks;

namespace Belvara.Core.Auth.Handler.Static
{
    public partial class StaticAuthHandler
    {
        public string Name => ProviderName;

        public Task HandleAuth(Guid id, StaticAuthOptions options, StaticAuthState state)
        {
            state.NonPrefixedAuthValue = options.Value;
            state.IsInitialized = true;

            return Task.CompletedTask;
        }
    }
}
