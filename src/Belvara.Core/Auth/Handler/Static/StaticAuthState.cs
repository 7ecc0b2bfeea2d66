/*
 * The state counts as valid once it is initialized, and EnsureValid does nothing.
 */
using Belvara.Core.Api.Auth;

namespace Belvara.Core.Auth.Handler.Static
{
    public partial class StaticAuthState : IAuthState
    {
        public bool IsValid => IsInitialized;

        public void EnsureValid()
        {
        }
    }
}
