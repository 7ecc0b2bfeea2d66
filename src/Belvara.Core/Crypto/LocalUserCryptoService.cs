using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using System.Text;
using Belvara.Core.Exceptions;
using Belvara.Data.Api.FileSystem;

namespace Belvara.Core.Crypto;

/// <summary>
/// Encrypts values kept at rest for the local user, with a key stored in a file only the user can
/// read.
/// </summary>
public class LocalUserCryptoService
{
    private const int NonceSize = 12;
    private const int TagSize = 16;

    private readonly string _keyFile;

    public LocalUserCryptoService(IPathProvider pathProvider)
    {
        _keyFile = Path.Combine(pathProvider.ConfigurationDir, "user.key");
    }

    /// <summary>
    /// Null in gives null out, while any other string is encrypted, including an empty one.
    /// </summary>
    [return: NotNullIfNotNull(nameof(value))]
    public string? Encrypt(string? value)
    {
        if (value == null)
        {
            return null;
        }

        try
        {
            var plain = Encoding.UTF8.GetBytes(value);
            // The layout is nonce, then tag, then ciphertext. For example, 5 plaintext bytes give
            // 12 + 16 + 5 = 33 bytes before Base64.
            var result = new byte[NonceSize + TagSize + plain.Length];
            var nonce = result.AsSpan(0, NonceSize);
            // Each call draws a fresh random nonce, because GCM must never reuse a nonce under the
            // same key.
            RandomNumberGenerator.Fill(nonce);

            using var aes = new AesGcm(GetOrCreateKey(), TagSize);
            aes.Encrypt(nonce, plain, result.AsSpan(NonceSize + TagSize), result.AsSpan(NonceSize, TagSize));
            return Convert.ToBase64String(result);
        }
        catch (Exception e)
        {
            throw new CryptographyException(e);
        }
    }

    /// <summary>
    /// Fails with a CryptographyException when the key changed or the value was altered.
    /// </summary>
    [return: NotNullIfNotNull(nameof(value))]
    public string? Decrypt(string? value)
    {
        if (value == null)
        {
            return null;
        }

        try
        {
            var data = Convert.FromBase64String(value);
            // Input shorter than 28 bytes makes this length negative, which throws and is wrapped
            // like any other failure.
            var plain = new byte[data.Length - NonceSize - TagSize];

            using var aes = new AesGcm(GetOrCreateKey(), TagSize);
            aes.Decrypt(data.AsSpan(0, NonceSize), data.AsSpan(NonceSize + TagSize), data.AsSpan(NonceSize, TagSize), plain);
            return Encoding.UTF8.GetString(plain);
        }
        catch (Exception e)
        {
            throw new CryptographyException(e);
        }
    }

    private byte[] GetOrCreateKey()
    {
        if (File.Exists(_keyFile))
        {
            // The file's bytes are used as is, and AesGcm accepts only 16, 24 or 32 byte keys.
            return File.ReadAllBytes(_keyFile);
        }

        // A 32-byte key selects AES-256.
        var key = RandomNumberGenerator.GetBytes(32);
        Directory.CreateDirectory(Path.GetDirectoryName(_keyFile)!);
        File.WriteAllBytes(_keyFile, key);
        // SetUnixFileMode is not supported on Windows, so there the file keeps its default
        // permissions.
        if (!OperatingSystem.IsWindows())
        {
            File.SetUnixFileMode(_keyFile, UnixFileMode.UserRead | UnixFileMode.UserWrite);
        }

        return key;
    }
}
