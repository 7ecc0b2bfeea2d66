/*
 * Relays core environment events to the UI client. After Register, active environment changes and
 * environment list changes are each mapped to UI models and sent with the original External flag.
 */
using Belvara.Core;
using Belvara.Core.Environments;
using Belvara.Data.Models;
using Belvara.UI.Api.UiServices;
using Belvara.UI.ClientServices;
using Belvara.UI.Mapping;
using Belvara.UI.Models;

namespace Belvara.UI.Environments;

public class EnvironmentUiEvents : IUiEventService
{
    private readonly EnvironmentEvents _events;

    private readonly IEnvironmentClientService _clientService;

    private readonly EnvironmentMapper _mapper;

    public EnvironmentUiEvents(EnvironmentEvents events, IEnvironmentClientService clientService, EnvironmentMapper mapper)
    {
        _events = events;
        _clientService = clientService;
        _mapper = mapper;
    }

    public void Register()
    {
        _events.ActiveEnvironmentChanged += ActiveEnvironmentChanged;
        _events.EnvironmentsChanged += EnvironmentsChanged;
    }

    private async void ActiveEnvironmentChanged(object sender, DataEventArgs<Data.Models.Environment> e)
    {
        // A null active environment is passed on as null instead of being mapped, which the client
        // interface allows as a nullable payload.
        var message = new DataEventArgs<Models.Environments.Environment>(e.Data == null ? null : _mapper.MapToUiEnvironment(e.Data), e.External);
        await _clientService.ActiveEnvironmentChanged(message);
    }

    private async void EnvironmentsChanged(object sender, DataEventArgs<List<Data.Models.Environment>> e)
    {
        // The whole list is remapped on every change and sent as one message.
        var message = new DataEventArgs<List<Models.Environments.Environment>>(_mapper.MapToUiEnvironments(e.Data), e.External);
        await _clientService.EnvironmentsChanged(message);
    }
}
