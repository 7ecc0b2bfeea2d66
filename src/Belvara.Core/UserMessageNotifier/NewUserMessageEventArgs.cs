/*
 * Event data that carries the UserMessage handed to NewUserMessage subscribers, fixed at
 * construction.
 */
using Belvara.Core.Models;

namespace Belvara.Core.UserMessageNotifier;

public class NewUserMessageEventArgs : EventArgs
{
    public NewUserMessageEventArgs(UserMessage message)
    {
        Message = message;
    }

    public UserMessage Message { get; }
}
