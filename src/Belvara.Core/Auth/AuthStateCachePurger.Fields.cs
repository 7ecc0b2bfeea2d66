/*
 * Declares the auth state storage field for the partial AuthStateCachePurger class.
 */
using Belvara.Data;

namespace Belvara.Core.Auth
{
    public partial class AuthStateCachePurger
    {
        private readonly AuthStateStorage _authStateStorage;
    }
}
