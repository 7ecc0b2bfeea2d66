/*
 * Raises CertificatesChanged with the full certificate list and an external flag through the
 * internal OnCertificatesChanged method.
 */
using Belvara.Data.Models;

namespace Belvara.Core.Certificates;

public class CertificateEvents
{
    public event EventHandler<DataEventArgs<List<Certificate>>>? CertificatesChanged;

    internal void OnCertificatesChanged(List<Certificate> certificates, bool external)
    {
        var args = new DataEventArgs<List<Certificate>>(certificates, external);
        CertificatesChanged?.Invoke(this, args);
    }
}
