/*
 * Contract for code that is called when the application starts; an implementer can override the
 * default execution order.
 */
namespace Belvara.Core.Api;

public interface IAppStartedHook
{
    Task AppStarted();

    AppStartedHookOrder GetAppStartedExecutionOrder() => AppStartedHookOrder.Default;
}
