/*
 * Implements the account service so that every operation completes immediately, does nothing and
 * leaves any stored account state untouched.
 */
namespace Belvara.Core.Account;

public class NoOpAccountService : IAccountService
{
    public Task Login() => Task.CompletedTask;

    public Task Logout() => Task.CompletedTask;

    public Task TryRefreshLogin(CancellationToken cancellationToken = default) => Task.CompletedTask;

    public Task ActivateProductKey(string key) => Task.CompletedTask;
}
