/*
 * Client callback that receives the full updated certificate list with event metadata.
 */
using Belvara.Core;
using Belvara.UI.Models.Certificates;

namespace Belvara.UI.ClientServices;

public interface ICertificateClientService
{
    Task CertificatesChanged(DataEventArgs<List<Certificate>> certificates);
}
