/*
 * Groups the string constants used for account tokens: the expected issuers and audience, a
 * signing key id, and the JWT claim names, nested by purpose so callers write, for example,
 * AccountConstants.JwtClaims.Email.
 */
using Belvara.Core.Models;

namespace Belvara.Core.Account
{
    public static class AccountConstants
    {
        public static class Issuers
        {
            public const string Membreco = "https://customers.vendor.example";
            public const string ProductKeys = "https://product-keys.vendor.example";
        }

        public static class Audiences
        {
            public const string BelvaraApp = "app.vendor.example";
        }

        public static class SigningKeyIds
        {
            public const string ProductKeyGeneratorV1 = "belvara-product-keys-1";
        }

        public static class JwtClaims
        {
            /// <summary>
            /// All four app-specific claim names below are built from this prefix at compile time,
            /// so changing it renames every one of them; the plan claim, for example, becomes the
            /// prefix plus "plan".
            /// </summary>
            private const string BelvaraClaimPrefix = "kr_";
            public const string BelvaraPlanClaimName = BelvaraClaimPrefix + "plan";
            public const string BelvaraPlanNextBillingDate = BelvaraClaimPrefix + "exp";
            public const string BelvaraOrganization = BelvaraClaimPrefix + "org";
            public const string BelvaraPlanSeatCount = BelvaraClaimPrefix + "seats";
            /// <summary>
            /// These four are the standard JWT and OpenID Connect claim names and take no prefix.
            /// </summary>
            public const string Picture = "picture";
            public const string Email = "email";
            public const string Sub = "sub";
            public const string Jti = "jti";
        }
    }
}
