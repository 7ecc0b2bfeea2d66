/*
 * Basic auth state is valid whenever its stored credential value is non-blank, and EnsureValid
 * throws AuthFailedException with no error description otherwise.
 */
using Belvara.Core.Api.Auth;
using Belvara.Core.Exceptions;

namespace Belvara.Core.Auth.Handler.Basic;

public partial class BasicAuthState : IAuthState
{
    public string HeaderPrefix => BasicAuthPrefix;

    public bool IsValid => !string.IsNullOrWhiteSpace(NonPrefixedAuthValue);

    public void EnsureValid()
    {
        if (!IsValid)
        {
            throw new AuthFailedException(this, null);
        }
    }
}
