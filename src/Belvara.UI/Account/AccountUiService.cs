/*
 * Exposes account actions to the UI layer by forwarding each call to the core account service and
 * returning its task unchanged.
 */
using Belvara.Core.Account;

namespace Belvara.UI.Account;

public class AccountUiService
{
    private readonly IAccountService _accountService;

    public AccountUiService(IAccountService accountService)
    {
        _accountService = accountService;
    }

    public Task Login()
    {
        // The task is returned, not awaited, so any failure reaches the caller.
        return _accountService.Login();
    }

    public Task Logout()
    {
        return _accountService.Logout();
    }

    public Task TryRefreshLogin()
    {
        return _accountService.TryRefreshLogin();
    }

    public Task ActivateProductKey(string key)
    {
        return _accountService.ActivateProductKey(key);
    }
}
