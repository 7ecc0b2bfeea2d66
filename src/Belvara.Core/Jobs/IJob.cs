/*
 * A unit of work that runs asynchronously and accepts a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Belvara.Core.Jobs
{
    public interface IJob
    {
        Task Run(CancellationToken ct);
    }
}
