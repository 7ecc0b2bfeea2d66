using Microsoft.Extensions.Logging;

namespace Belvara.Core.Jobs;

public abstract partial class BaseJobInvoker<TJob>
{
    /// <summary>
    /// Typed to BackgroundJobInvoker for every TJob, so all job invokers log under that one
    /// category.
    /// </summary>
    private readonly ILogger<BackgroundJobInvoker> _logger;
}
