/*
 * Lets the UI record telemetry events and read or change whether telemetry is enabled. Each method
 * forwards to the core telemetry service, and Track splits the request into an event name and its
 * data.
 */
using Belvara.Core.Telemetry;
using Belvara.UI.Models.Telemetry;

namespace Belvara.UI.Telemetry;

public class TelemetryUiService
{
    private readonly TelemetryService _telemetry;

    public TelemetryUiService(TelemetryService telemetry)
    {
        _telemetry = telemetry;
    }

    public Task Track(TrackEvent data)
    {
        return _telemetry.TrackAsync(data.EventName, data.Data);
    }

    public Task SetEnabled(bool enabled)
    {
        return _telemetry.SetEnabled(enabled);
    }

    public bool IsEnabled()
    {
        return _telemetry.IsEnabled;
    }
}
