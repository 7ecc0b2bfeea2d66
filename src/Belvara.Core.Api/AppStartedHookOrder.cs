/*
 * Three slots for ordering app-start hooks, valued 0, 1 and 2 in the order declared.
 */
namespace Belvara.Core.Api;

public enum AppStartedHookOrder
{
    AccountService,
    Telemetry,
    Default
}
