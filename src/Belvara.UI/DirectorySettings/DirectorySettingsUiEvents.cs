/*
 * Passes core directory settings change events to the UI client unchanged once Register has
 * subscribed to them.
 */
using Belvara.Common.Utils;
using Belvara.Core;
using Belvara.Core.DirectorySettings;
using Belvara.UI.Api.UiServices;
using Belvara.UI.ClientServices;
using Belvara.UI.Mapping;
using Belvara.UI.Models.DirectorySettings;

namespace Belvara.UI.DirectorySettings;

public class DirectorySettingsUiEvents : IUiEventService
{
    private readonly Core.DirectorySettings.DirectorySettingsEvents _events;

    private readonly IDirectorySettingsClientService _clientService;

    public DirectorySettingsUiEvents(DirectorySettingsEvents events, IDirectorySettingsClientService clientService)
    {
        _events = events;
        _clientService = clientService;
    }

    public void Register()
    {
        _events.DirectorySettingsChanged += OnDirectorySettingsChanged;
    }

    /// <summary>
    /// The payload is a plain path string, so the core event args go to the client as they are,
    /// with no mapping.
    /// </summary>
    private async void OnDirectorySettingsChanged(object sender, DataEventArgs<string> e)
    {
        await _clientService.DirectorySettingsChanged(e);
    }
}
