/*
 * Declares the account service field for the partial AccountCachePurger class.
 */
namespace Belvara.Core.Account;

public partial class AccountCachePurger
{
    private readonly IAccountService _accountService;
}
