/*
 * Cache purger that clears stored auth states by returning the task from AuthStateStorage.Purge.
 */
using System.Threading.Tasks;
using Belvara.Core.Api.Cache;
using Belvara.Data;

namespace Belvara.Core.Auth
{
    public partial class AuthStateCachePurger : ICachePurger
    {
        public AuthStateCachePurger(AuthStateStorage authStateStorage)
        {
            _authStateStorage = authStateStorage;
        }

        public Task Purge()
        {
            return _authStateStorage.Purge();
        }
    }
}
