/*
 * Pairs an account kind with the parameters used to validate that kind's tokens.
 */
using Belvara.Core.Models;
using Microsoft.IdentityModel.Tokens;

namespace Belvara.Core.Account
{
    public interface IAccountTokenIssuer
    {
        AccountKind Kind { get; }

        TokenValidationParameters BuildTokenValidationParameters();
    }
}
