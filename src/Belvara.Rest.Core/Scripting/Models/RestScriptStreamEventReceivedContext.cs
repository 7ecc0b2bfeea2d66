/*
 * Copies the id, event name and data of one streamed event into read-only properties for script
 * callbacks, and any of them may be null.
 */
using Belvara.Common.XmlDocs;
using Belvara.Rest.Data.Models;

namespace Belvara.Rest.Core.Scripting.Models;

[BuildXmlDocs]
public class RestScriptStreamEventReceivedContext
{
    internal RestScriptStreamEventReceivedContext(RestStreamedEventMessage message)
    {
        id = message.Id;
        @event = message.Event;
        data = message.Data;
    }

    public string? id { get; }
    public string? @event { get; }
    public string? data { get; }
}
