/*
 * Holds template strings for the key path, certificate path and optional password.
 */
namespace Belvara.Core.Certificates.Handler.KeyCertFile;

public class KeyCertFileCertificateOptions
{
    public string KeyPath { get; set; } = string.Empty;

    public string CertPath { get; set; } = string.Empty;

    public string? Password { get; set; }
}
