using System;
using System.Threading;
using System.Threading.Tasks;

namespace Belvara.Core.Api.Auth;

/// <summary>
/// Resolves auth state for an operation.
/// </summary>
public interface IAuthProvider
{
    Task<IOperationAuthState> GetValidAuthState(Guid authId, CancellationToken ct);

    /// <returns>null if no challenge is needed or the operation was not requested with a user</returns>
    async Task<IOperationAuthState?> GetValidAuthState(Guid? authId, CancellationToken ct)
    {
        // A null id gives null without calling the provider.
        return authId == null ? null : await GetValidAuthState(authId.Value, ct);
    }
}
