/*
 * Auth state that is always valid and carries an empty auth value, so EnsureValid has no work to
 * do.
 */
using Belvara.Core.Api.Auth;

namespace Belvara.Core.Auth.Handler.Stateless
{
    public class StatelessAuthState : IAuthState
    {
        public string NonPrefixedAuthValue => string.Empty;

        public bool IsValid => true;

        public void EnsureValid()
        {
        }
    }
}
