/*
 * Builds a SHA-256 digest from a sequence of nullable strings and GUIDs. Each value is encoded
 * without ambiguity, so different sequences do not collide by concatenation.
 */
using System.Security.Cryptography;
using System.Text;

namespace Belvara.Common.Cryptography;

public class HashBuilder : IDisposable
{
    private readonly IncrementalHash _hash = IncrementalHash.CreateHash(HashAlgorithmName.SHA256);

    public void Append(string? value)
    {
        if (value == null)
        {
            // A 0 tag for null and a 1 tag for a value keep null distinct from an empty string.
            _hash.AppendData([0]);
            return;
        }

        var bytes = Encoding.UTF8.GetBytes(value);
        _hash.AppendData([1]);
        // A four-byte length prefix in machine byte order keeps ("ab","c") distinct from
        // ("a","bc").
        _hash.AppendData(BitConverter.GetBytes(bytes.Length));
        _hash.AppendData(bytes);
    }

    public void Append(Guid? value)
    {
        if (value == null)
        {
            _hash.AppendData([0]);
            return;
        }

        _hash.AppendData([1]);
        // A GUID is always 16 bytes, so it needs no length prefix.
        _hash.AppendData(value.Value.ToByteArray());
    }

    public byte[] BuildBytesAndReset() => _hash.GetHashAndReset();

    /// <summary>
    /// Gives 64 lowercase hex characters, and the builder can then be reused from empty.
    /// </summary>
    public string BuildAndReset() => Convert.ToHexStringLower(BuildBytesAndReset());

    public void Dispose() => _hash.Dispose();
}
