using Belvara.Common;
using Belvara.Core.AppInfos;
using Belvara.Core.Models;
using Belvara.Data.Api.Models;
using Belvara.Data.Models;
using Microsoft.Extensions.Logging;
using System.Net.Http.Json;

namespace Belvara.Core.UserMessageNotifier;

public class UserMessageNotifierService
{
    /// <summary>
    /// Static lock, so concurrent checks in any instance run one at a time.
    /// </summary>
    private static readonly SimpleLock MessagesCheckLock = new();

    private readonly ILogger<UserMessageNotifierService> _logger;
    private readonly AppInfoService _appInfoService;
    private readonly BelvaraConfig _belvaraConfig;
    private readonly HttpClient _defaultHttpClient;

    public UserMessageNotifierService(
        ILogger<UserMessageNotifierService> logger,
        AppInfoService appInfoService,
        BelvaraConfig belvaraConfig,
        HttpClient defaultHttpClient)
    {
        _logger = logger;
        _appInfoService = appInfoService;
        _belvaraConfig = belvaraConfig;
        _defaultHttpClient = defaultHttpClient;
    }

    public event EventHandler<NewUserMessageEventArgs>? NewUserMessage;

    /// <summary>
    /// Every failure, including a network or deserialization error or a cancellation, is logged and
    /// swallowed so callers never see an exception.
    /// </summary>
    public async Task CheckForMessages(CancellationToken ct = default)
    {
        try
        {
            using var l = await MessagesCheckLock.AcquireAsync(ct);

            var message = await FindMessage(ct);

            if (message == null)
            {
                return;
            }

            // Skip Message, if should not be shown
            //// If the message has no opt-in, and there was no app fetch in the previous distinct installation
            //// Then skip showing message
            if (!message.Options.ShowForNewAndUpdatedInstallations &&
                _appInfoService.AppInfo.LaunchInfo is
                    AppLaunchInfo.FirstLaunchAfterInstallation or AppLaunchInfo.FirstLaunchAfterUpdate)
            {
                return;
            }

            // For safety, let message fetch happen in background before showing message
            if (message.Options.DelayAfterFetch is { } delay)
            {
                await Task.Delay(delay, ct);
            }

            NewUserMessage?.Invoke(this, new NewUserMessageEventArgs(message));

            // Display messages of type tile must be displayed continuously, until maybe closed:
            if (message.Options.Type == UserMessageType.Tile)
            {
                return;
            }

            // Recording the id hides this message and all older ones on later checks, unless they
            // are marked Always.
            await _appInfoService.SetLastShownUserMessageId(message.Id);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "exception while trying to fetch messages");
        }
    }

    private async Task<UserMessage?> FindMessage(CancellationToken ct)
    {
        var lastShownUserMessageId = _appInfoService.AppInfo.LastShownUserMessageId;
        var subscriptionPlan = _appInfoService.AppInfo.AccountInfo.SubscriptionPlan;

        var messages = await _defaultHttpClient.GetFromJsonAsync<UserMessages>(_belvaraConfig.UserMessagesUrl, ct);

        // Takes the newest message for this plan or for every plan that is either unseen or marked
        // Always. A null response yields null.
        var message = messages?.Messages
            .Where(x => x.Options.Plan == null || x.Options.Plan == subscriptionPlan) // has no limit or is for current plan
            .Where(x => x.Id > lastShownUserMessageId || x.Options.Always)
            .MaxBy(x => x.Id);

        return message;
    }
}
