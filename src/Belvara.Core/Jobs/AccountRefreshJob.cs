/*
 * On each run, asks the account service to try refreshing the login, passing the cancellation
 * token through unchanged.
 */
using Belvara.Core.Account;

namespace Belvara.Core.Jobs;

public class AccountRefreshJob : IBackgroundJob
{
    private readonly IAccountService _accountService;

    public AccountRefreshJob(IAccountService accountService)
    {
        _accountService = accountService;
    }

    public Task Run(CancellationToken ct)
    {
        return _accountService.TryRefreshLogin(ct);
    }
}
