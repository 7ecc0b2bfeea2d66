/*
 * Asks the user message notifier service to check for messages; this is an IJob rather than a
 * background job.
 */
using Belvara.Core.UserMessageNotifier;

namespace Belvara.Core.Jobs;

public class UserMessageNotifierJob : IJob
{
    private readonly UserMessageNotifierService _userMessageNotifierService;

    public UserMessageNotifierJob(UserMessageNotifierService userMessageNotifierService)
    {
        _userMessageNotifierService = userMessageNotifierService;
    }

    public async Task Run(CancellationToken ct)
    {
        await _userMessageNotifierService.CheckForMessages(ct);
    }
}
