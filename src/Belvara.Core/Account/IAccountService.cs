/*
 * Declares the account actions: login, logout, a login refresh that can be cancelled, and product
 * key activation.
 */
using System.Threading;
using System.Threading.Tasks;
using Belvara.Core.Models;

namespace Belvara.Core.Account
{
    public interface IAccountService
    {
        Task Login();

        Task Logout();

        Task TryRefreshLogin(CancellationToken cancellationToken = default);

        Task ActivateProductKey(string key);
    }
}
