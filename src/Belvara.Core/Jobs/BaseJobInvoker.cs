/*
 * Runs jobs periodically: after a start delay, it resolves every registered TJob and runs them in
 * sequence, then waits one interval and repeats. Subclasses supply the delay and interval and call
 * Start themselves. The shared token source is cancelled when the application exits, which ends
 * the loop and is passed to running jobs. A failing job is logged, and the remaining jobs still
 * run.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Belvara.Core.Jobs;

public abstract partial class BaseJobInvoker<TJob> : IDisposable
    where TJob : class, IJob
{
    private readonly IServiceProvider _serviceProvider;
    private readonly CancellationTokenSource _cts;

    protected BaseJobInvoker(
        IServiceProvider serviceProvider,
        ILogger<BackgroundJobInvoker> logger)
    {
        _cts = new CancellationTokenSource();
        _serviceProvider = serviceProvider;
        _logger = logger;

        AppEvents.AppExiting += AppExiting;
    }

    public void Dispose()
    {
        _cts.Dispose();

        AppEvents.AppExiting -= AppExiting;
    }

    protected async Task Start()
    {
        try
        {
            await Task.Delay(JobStartDelay, _cts.Token);

            using var timer = new PeriodicTimer(JobInterval);

            // The do-while runs the jobs once right after the start delay, and after that on each
            // timer tick.
            do
            {
                await RunJobs(_cts.Token);
            }
            while (!_cts.IsCancellationRequested && await timer.WaitForNextTickAsync(_cts.Token));
        }
        catch (TaskCanceledException)
        {
        }
    }

    private async Task RunJobs(CancellationToken cancellationToken)
    {
        // Exceptions are caught per job, so one failure neither stops the other jobs nor ends the
        // periodic loop.
        async Task Run(IEnumerable<TJob> jobs)
        {
            foreach (var job in jobs)
            {
                var name = job.GetType().Name;

                _logger.LogDebug("Running job {Job}...", name);

                try
                {
                    await job.Run(cancellationToken);
                    _logger.LogDebug("Successfully ran job {Job}...", name);
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Failed to run job {Job}", name);
                }
            }
        }

        // The jobs are resolved again from the provider on every round.
        await Run(_serviceProvider.GetServices<TJob>());
    }

    /// <summary>
    /// Cancelling the token interrupts the start delay or the timer wait, and in-flight jobs see
    /// the same token.
    /// </summary>
    private void AppExiting(object sender, EventArgs e) => _cts.Cancel();

    protected abstract TimeSpan JobStartDelay { get; }

    protected abstract TimeSpan JobInterval { get; }
}
