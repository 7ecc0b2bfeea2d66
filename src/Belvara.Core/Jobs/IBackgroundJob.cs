namespace Belvara.Core.Jobs;

/// <summary>
/// A job run periodically by the BackgroundJobInvoker.
/// </summary>
public interface IBackgroundJob : IJob
{
}
