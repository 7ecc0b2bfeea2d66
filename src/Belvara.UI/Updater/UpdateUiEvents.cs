/*
 * Relays auto-updater state changes to the UI client. After Register, each change becomes an
 * AppUpdateState carrying the event's state and item and is passed to the client service.
 */
using Belvara.Core.Updater;
using Belvara.UI.Api.UiServices;
using Belvara.UI.Models;
using Belvara.UI.ClientServices;

namespace Belvara.UI.Updater;

public class UpdateUiEvents : IUiEventService
{
    private readonly IUpdateClientService _clientService;
    private readonly AutoUpdaterService _autoUpdateService;

    public UpdateUiEvents(IUpdateClientService clientService, AutoUpdaterService autoUpdateService)
    {
        _clientService = clientService;
        _autoUpdateService = autoUpdateService;
    }

    public void Register() => _autoUpdateService.StateChange += UpdaterStateChange;

    private void UpdaterStateChange(object? sender, AutoUpdaterStateChangeEventArgs e) =>
        _clientService.OnStateChange(new AppUpdateState(e.State, e.Item));
}
