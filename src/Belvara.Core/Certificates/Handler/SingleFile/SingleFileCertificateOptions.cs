/*
 * Holds template strings for the certificate path and optional password.
 */
namespace Belvara.Core.Certificates.Handler.SingleFile;

public class SingleFileCertificateOptions
{
    public string Path { get; set; } = string.Empty;

    public string? Password { get; set; }
}
