/*
 * A typed certificate. The copy constructor takes id, name and type from an untyped Certificate
 * and pairs them with TOptions options. RawOptions reads and writes that same Options value.
 */
using System;
using Belvara.Data.Api.Models;

namespace Belvara.Data.Models;

public class Certificate<TOptions> : Certificate, ICertificate<TOptions> where TOptions : new()
{
    public Certificate(Certificate certificate, TOptions options)
    {
        Id = certificate.Id;
        Name = certificate.Name;
        Type = certificate.Type;
        Options = options;
    }

    public Certificate()
    {
    }

    public TOptions Options { get; set; } = new();

    public override object RawOptions
    {
        get => Options;
        // Assigning a value of another type throws InvalidCastException.
        set => Options = (TOptions)value;
    }
}
