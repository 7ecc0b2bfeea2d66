using Belvara.Data.Api.Models;

namespace Belvara.Core.Models;

/// <summary>
/// A message fetched from the user messages feed; Id grows with each new message.
/// </summary>
public class UserMessage
{
    public long Id { get; set; }

    public string Title { get; set; } = string.Empty;

    public string Text { get; set; } = string.Empty;

    public List<UserMessageAction> Actions { get; set; } = [];

    public UserMessageOptions Options { get; set; } = new();
}

/// <summary>
/// Plan null means every plan; Always shows the message even when an equal or newer id was shown.
/// </summary>
public class UserMessageOptions
{
    public SubscriptionPlan? Plan { get; set; }

    public bool Always { get; set; }

    public bool ShowForNewAndUpdatedInstallations { get; set; }

    public TimeSpan? DelayAfterFetch { get; set; }

    public UserMessageType Type { get; set; }
}
