/*
 * Raises AuthConfigsChanged and AuthStateChanged through internal On… methods that wrap the
 * payload in DataEventArgs and invoke the event only when a handler is attached. Config changes
 * pass on the caller's external flag, while auth-state changes are always flagged as not external.
 */
using Belvara.Core.Api.Auth;
using Belvara.Data.Models;

namespace Belvara.Core.Auth;

public class AuthEvents
{
    public event EventHandler<DataEventArgs<List<AuthConfig>>>? AuthConfigsChanged;
    public event EventHandler<DataEventArgs<IOperationAuthState>>? AuthStateChanged;

    internal void OnAuthConfigsChanged(List<AuthConfig> authConfigs, bool external)
    {
        var args = new DataEventArgs<List<AuthConfig>>(authConfigs, external);
        AuthConfigsChanged?.Invoke(this, args);
    }

    internal void OnAuthStateChanged(IOperationAuthState opAuthState)
    {
        var args = new DataEventArgs<IOperationAuthState>(opAuthState, external: false);
        AuthStateChanged?.Invoke(this, args);
    }
}
