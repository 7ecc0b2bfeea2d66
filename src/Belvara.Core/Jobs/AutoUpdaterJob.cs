/*
 * Checks for application updates on each run unless the updater service reports that it is
 * disabled.
 */
using Belvara.Core.Updater;

namespace Belvara.Core.Jobs;

public class AutoUpdaterJob : IBackgroundJob
{
    private readonly AutoUpdaterService _updaterService;

    public AutoUpdaterJob(AutoUpdaterService updaterService)
    {
        _updaterService = updaterService;
    }

    public async Task Run(CancellationToken ct)
    {
        // Returns a completed task without any network check when updates are disabled.
        if (_updaterService.State == AutoUpdaterState.Disabled)
        {
            return;
        }

        await _updaterService.CheckForUpdates(ct);
    }
}
