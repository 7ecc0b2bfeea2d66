/*
 * Purging this cache logs the account out through the account service, and the purger is off by
 * default.
 */
using Belvara.Core.Api.Cache;

namespace Belvara.Core.Account;

public partial class AccountCachePurger : ICachePurger
{
    public AccountCachePurger(IAccountService accountService)
    {
        _accountService = accountService;
    }

    public bool EnabledByDefault => false;

    public Task Purge()
    {
        return _accountService.Logout();
    }
}
