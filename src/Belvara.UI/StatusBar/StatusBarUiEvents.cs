/*
 * Pushes status bar updates to the UI client. Once Register subscribes to the status message
 * service, each StatusMessagesChanged event sends the whole read-only message collection to the
 * client without mapping. The call is synchronous and forwards no External flag.
 */
using Belvara.Core;
using Belvara.Core.Models.StatusMessages;
using Belvara.Core.StatusMessages;
using Belvara.UI.Api.UiServices;
using Belvara.UI.ClientServices;

namespace Belvara.UI.StatusBar;

public class StatusBarUiEvents : IUiEventService
{
    private readonly IStatusBarClientService _statusBarClientService;
    private readonly StatusMessageService _statusMessageService;

    public StatusBarUiEvents(IStatusBarClientService statusBarClientService, StatusMessageService statusMessageService)
    {
        _statusBarClientService = statusBarClientService;
        _statusMessageService = statusMessageService;
    }

    public void Register()
    {
        _statusMessageService.StatusMessagesChanged += MessagesChanged;
    }

    private void MessagesChanged(object? sender, SimpleDataEventArgs<IReadOnlyCollection<StatusMessage>> e)
    {
        _statusBarClientService.StatusBarMessagesChanged(e.Data);
    }
}
