/*
 * Provides the two issuers that AccountService resolves by a token's issuer string. The login
 * issuer returns no validation parameters. The product-key issuer returns fixed parameters that
 * check issuer, audience, algorithm, signing key and the presence of an expiry.
 */
using System.Collections.Frozen;
using Belvara.Core.Crypto;
using Belvara.Core.Models;
using Microsoft.IdentityModel.Tokens;

namespace Belvara.Core.Account;

/// <summary>
/// Its Kind becomes the stored AccountKind for tokens from the interactive login.
/// </summary>
public class MembrecoAccountTokenIssuer : IAccountTokenIssuer
{
    public AccountKind Kind => AccountKind.MembrecoLogin;

    public TokenValidationParameters? BuildTokenValidationParameters() => null;
}

public class ProductKeyAccountTokenIssuer : IAccountTokenIssuer
{
    /// <summary>
    /// Built once and shared by every call. It requires an RS512 signature from the embedded public
    /// key under the given key id, a matching issuer and audience, and an expiration claim.
    /// </summary>
    private static readonly TokenValidationParameters ValidationParameters = new()
    {
        // Issuer
        ValidateIssuer = true,
        ValidateIssuerSigningKey = true,
        ValidIssuer = "https://product-keys.vendor.example",

        // Audience
        ValidateAudience = true,
        ValidAlgorithms = ["RS512"],
        RequireAudience = true,
        ValidAudience = "app.vendor.example",

        // Expiry
        RequireExpirationTime = true,

        IssuerSigningKey = new RsaSecurityKey(KeyReader.ReadRsaPublicKey("""
            -----BEGIN PUBLIC KEY-----
            MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEApN/VXykdnmRxq5f1Gsun
            RvRngLNLxF/J9G4DtD3giq6UY1AVhsCVCJahgF0zPkN26/OrCBNP07QsIHsKplFp
            boklta/+BslImseq6Hv+BbPRn45+Iq5vG68bpGe+Nm5Pp+yFxluBrGfkRZLLBIxS
            y46EB8AJ7dmmzjkr+cRHj5ETiNi959wTTc1292npB1lvZxbY9xD6jrHPDZBxYiLP
            jYkyvk3qA4a9fKkQmu/tHXjLEbncRDplu5byhGoVniAYX24I+vUSZ9QbQ7ej+5Lx
            q4TjLhv5ml9VRDAhRautodefktqNXY3KMqC8mzhJn0bPLKBS/7Re8cPLbmjXxgAv
            bwIDAQAB
            -----END PUBLIC KEY-----
            """))
        {
            KeyId = "vendor-product-keys-1",
        },
    };

    /// <summary>
    /// ActivateProductKey accepts a key only when the resolved issuer reports this kind.
    /// </summary>
    public AccountKind Kind => AccountKind.ProductKey;

    public TokenValidationParameters BuildTokenValidationParameters() => ValidationParameters;
}
