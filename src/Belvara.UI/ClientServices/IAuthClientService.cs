/*
 * Client callbacks for auth state changes and updated auth configuration lists.
 */
using Belvara.Core;
using Belvara.UI.Models.Auth;

namespace Belvara.UI.ClientServices;

public interface IAuthClientService
{
    Task AuthStateChanged(OperationAuthState state);

    Task AuthConfigsChanged(DataEventArgs<List<AuthConfig>> authConfigs);
}
