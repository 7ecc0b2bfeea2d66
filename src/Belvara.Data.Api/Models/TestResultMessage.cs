/*
 * Invoker message reporting one named test's pass or fail result, its message and its duration.
 */
namespace Belvara.Data.Api.Models;

public class TestResultMessage : InvokerMessage
{
    public TestResultMessage(string name, bool ok, TimeSpan duration, string message)
    {
        Name = name;
        Ok = ok;
        // Stored as milliseconds, so 1.5 seconds gives 1500; the internal setter allows later
        // changes within this assembly.
        DurationMillis = duration.TotalMilliseconds;
        Message = message;
    }

    public string Name { get; }
    public bool Ok { get; }
    public string Message { get; }

    public double? DurationMillis { get; internal set; }
}
