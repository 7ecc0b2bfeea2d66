/*
 * Tells the UI client when the core detects text that could be imported. Register subscribes to
 * TextImportOpportunityDetected. Each event's opportunity is mapped into its UI form and handed to
 * the client synchronously, without an External flag.
 */
using Belvara.Core.TextImporter;
using Belvara.UI.Api.UiServices;
using Belvara.UI.ClientServices;
using Belvara.UI.Mapping;

namespace Belvara.UI.TextImporter;

public class TextImporterUiEvents : IUiEventService
{
    private readonly ITextImporterClientService _clientService;
    private readonly TextImporterEvents _events;
    private readonly TextImporterMapper _mapper;

    public TextImporterUiEvents(ITextImporterClientService clientService, TextImporterEvents events, TextImporterMapper mapper)
    {
        _clientService = clientService;
        _events = events;
        _mapper = mapper;
    }

    public void Register()
    {
        _events.TextImportOpportunityDetected += OnTextImportOpportunityDetected;
    }

    private void OnTextImportOpportunityDetected(object sender, Core.DataEventArgs<TextImportOpportunity> e)
    {
        _clientService.DetectedImportableText(_mapper.MapToUiTextImportOpportunity(e.Data));
    }
}
