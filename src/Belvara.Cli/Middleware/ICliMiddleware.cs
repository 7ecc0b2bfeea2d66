/*
 * One pipeline step that gets the invocation context and a delegate for running the next step.
 */
using System.CommandLine.Invocation;

namespace Belvara.Cli.Middleware;

public interface ICliMiddleware
{
    Task Invoke(InvocationContext ctx, Func<InvocationContext, Task> next);
}
