/*
 * Relays core auth events to the UI client and converts core models to UI models on the way. After
 * Register subscribes, each auth state or config change is mapped and pushed to the client
 * service.
 */
using Belvara.Core;
using Belvara.Core.Api.Auth;
using Belvara.Core.Auth;
using Belvara.Data.Models;
using Belvara.UI.Api.UiServices;
using Belvara.UI.ClientServices;
using Belvara.UI.Mapping;

namespace Belvara.UI.Auth;

public class AuthUiEvents : IUiEventService
{
    private readonly AuthEvents _authEvents;

    private readonly IAuthClientService _clientService;

    private readonly AuthMapper _mapper;

    public AuthUiEvents(AuthEvents authEvents, IAuthClientService clientService, AuthMapper mapper)
    {
        _authEvents = authEvents;
        _clientService = clientService;
        _mapper = mapper;
    }

    public void Register()
    {
        // Calling Register more than once adds the handlers again, so the client would get each
        // change twice.
        _authEvents.AuthConfigsChanged += AuthConfigsChanged;
        _authEvents.AuthStateChanged += AuthStateChanged;
    }

    private void AuthStateChanged(object sender, DataEventArgs<IOperationAuthState> e)
    {
        var message = _mapper.MapToUiOperationAuthState(e.Data);
        _clientService.AuthStateChanged(message);
    }

    private void AuthConfigsChanged(object sender, DataEventArgs<List<AuthConfig>> e)
    {
        // The External flag is copied over unchanged alongside the mapped list.
        var message = new DataEventArgs<List<Models.Auth.AuthConfig>>(_mapper.MapToUiAuthConfigs(e.Data), e.External);
        _clientService.AuthConfigsChanged(message);
    }
}
