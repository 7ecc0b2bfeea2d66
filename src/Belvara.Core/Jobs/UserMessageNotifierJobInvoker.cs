using Belvara.Core.Api.Projects;
using Belvara.Data.Api.Models;
using Microsoft.Extensions.Logging;

namespace Belvara.Core.Jobs;

/// <summary>
/// Starts the hourly message check when the first project becomes active.
/// </summary>
public sealed class UserMessageNotifierJobInvoker
    : BaseJobInvoker<UserMessageNotifierJob>, IActiveProjectSetHook
{
    private int _started;

    public UserMessageNotifierJobInvoker(
        IServiceProvider serviceProvider,
        ILogger<BackgroundJobInvoker> logger) : base(serviceProvider, logger)
    {
        // Set in the constructor because the base constructor does not read these properties.
        JobStartDelay = TimeSpan.FromSeconds(1);
        JobInterval = TimeSpan.FromHours(1);
    }

    public Task ActiveProjectSet(IProject project)
    {
        // Fire-and-forget; later project activations find the loop running and start no other.
        if (Interlocked.Exchange(ref _started, 1) == 0)
        {
            Task.Run(Start).ConfigureAwait(false);
        }

        return Task.CompletedTask;
    }

    protected override TimeSpan JobStartDelay { get; }

    protected override TimeSpan JobInterval { get; }
}
