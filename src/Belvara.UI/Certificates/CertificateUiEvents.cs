/*
 * Forwards core certificate change events to the UI client. Once Register has run, each change's
 * certificate list is mapped to UI models and sent with the original External flag.
 */
using Belvara.Core;
using Belvara.Core.Certificates;
using Belvara.Data.Models;
using Belvara.UI.Api.UiServices;
using Belvara.UI.ClientServices;
using Belvara.UI.Mapping;

namespace Belvara.UI.Certificates;

public class CertificateUiEvents : IUiEventService
{
    private readonly CertificateEvents _certificateEvents;

    private readonly ICertificateClientService _clientService;

    private readonly CertificateMapper _mapper;

    public CertificateUiEvents(CertificateEvents certificateEvents, ICertificateClientService clientService, CertificateMapper mapper)
    {
        _certificateEvents = certificateEvents;
        _clientService = clientService;
        _mapper = mapper;
    }

    public void Register()
    {
        // Register should run once, because each extra call subscribes the handler again and
        // duplicates notifications.
        _certificateEvents.CertificatesChanged += CertificatesChanged;
    }

    private void CertificatesChanged(object sender, DataEventArgs<List<Certificate>> e)
    {
        var message = new DataEventArgs<List<Models.Certificates.Certificate>>(_mapper.MapToUiCertificates(e.Data), e.External);
        // The client call's task is not awaited, so the handler does not wait for delivery.
        _clientService.CertificatesChanged(message);
    }
}
