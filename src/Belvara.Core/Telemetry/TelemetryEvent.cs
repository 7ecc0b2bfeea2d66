namespace Belvara.Core.Telemetry
{
    // !ATTENTION!: do not remove or change order, this will break Telemetry-stats
    public enum TelemetryEvent
    {
        /// <summary>
        /// Telemetry stats depend on the ordinal values, so new events may only be added at the
        /// end.
        /// </summary>
        AppStarted,
        AppClosed,

        TelemetryEnabled,
        TelemetryDisabled,

        ProductKeyActivated,
        LoggedIn,
        LoggedOut,

        CliCommandExecuted,
    }
}
