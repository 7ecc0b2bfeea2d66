/*
 * An untyped certificate with raw options, plus a typed view that CertificateStorageHookAdapter
 * casts to.
 */
namespace Belvara.Data.Api.Models;

public interface ICertificate
{
    string Name { get; }
    string Type { get; }

    object? RawOptions { get; set; }
}

public interface ICertificate<out TOptions> where TOptions : new()
{
    string Name { get; }
    string Type { get; }

    TOptions Options { get; }
}
