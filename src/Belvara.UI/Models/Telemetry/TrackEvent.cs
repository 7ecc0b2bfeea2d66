/*
 * A telemetry event name with an optional dictionary of data values.
 */
namespace Belvara.UI.Models.Telemetry;

public class TrackEvent
{
  public string EventName { get; set; } = string.Empty;

  public Dictionary<string, object>? Data { get; set; }
}
