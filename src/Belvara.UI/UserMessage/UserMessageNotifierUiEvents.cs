/*
 * Pushes new user messages to the UI client. Register subscribes to the notifier service, and each
 * message carried by the event is handed unchanged to the client service.
 */
using Belvara.Core.UserMessageNotifier;
using Belvara.UI.Api.UiServices;
using Belvara.UI.ClientServices;

namespace Belvara.UI.UserMessage;

public class UserMessageNotifierUiEvents : IUiEventService
{
    private readonly IUserMessageNotifierClientService _clientService;
    private readonly UserMessageNotifierService _userMessageNotifierService;

    public UserMessageNotifierUiEvents(
        IUserMessageNotifierClientService clientService,
        UserMessageNotifierService userMessageNotifierService)
    {
        _clientService = clientService;
        _userMessageNotifierService = userMessageNotifierService;
    }

    /// <summary>
    /// Each call adds a subscription, so call it once.
    /// </summary>
    public void Register() => _userMessageNotifierService.NewUserMessage += NewUserMessage;

    private void NewUserMessage(object? sender, NewUserMessageEventArgs e) => _clientService.OnNewUserMessage(e.Message);
}
