using System.Security.Cryptography;
using Belvara.Core.Exceptions;

namespace Belvara.Core.Crypto;

/// <summary>
/// Reads RSA keys from PEM text; the caller owns and disposes the returned key.
/// </summary>
public static class KeyReader
{
    public static RSA ReadRsaPublicKey(string pem) => ReadRsaKey(pem);

    public static RSA ReadRsaPrivateKey(string pem) => ReadRsaKey(pem);

    private static RSA ReadRsaKey(string pem)
    {
        var rsa = RSA.Create();
        try
        {
            rsa.ImportFromPem(pem);
            return rsa;
        }
        catch (ArgumentException e)
        {
            rsa.Dispose();
            throw new UnexpectedKeyFormatException("Unexpected RSA key format: " + e.Message);
        }
    }
}
