/*
 * Starts background jobs once the app has started, with a one-minute start delay and a four-hour
 * interval used by the base invoker.
 */
using System;
using System.Threading.Tasks;
using Belvara.Core.Api;
using Microsoft.Extensions.Logging;

namespace Belvara.Core.Jobs
{
    public sealed class BackgroundJobInvoker : BaseJobInvoker<IBackgroundJob>, IAppStartedHook
    {
        public BackgroundJobInvoker(IServiceProvider serviceProvider, ILogger<BackgroundJobInvoker> logger)
            : base(serviceProvider, logger)
        {
            // Both values are assigned here because the overrides below are get-only
            // auto-properties.
            JobStartDelay = TimeSpan.FromMinutes(1);
            JobInterval = TimeSpan.FromHours(4);
        }

        public Task AppStarted()
        {
            // Start is queued on the thread pool and not awaited, so AppStarted returns at once
            // and startup is not held up by the jobs.
            Task.Run(Start).ConfigureAwait(false);
            return Task.CompletedTask;
        }

        protected override TimeSpan JobStartDelay { get; }

        protected override TimeSpan JobInterval { get; }
    }
}
