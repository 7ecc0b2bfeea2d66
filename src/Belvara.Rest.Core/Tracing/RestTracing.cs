/*
 * Defines the Belvara.Rest event source, with numbered events for the start, stop and cancellation
 * of a call, the response content phase, the request target and received stream events. Public
 * NonEvent overloads turn richer objects into primitive values and then call private methods that
 * write the event.
 */
using System.Diagnostics.Tracing;
using Belvara.Common.Utils;
using Belvara.Rest.Data.Models;

namespace Belvara.Rest.Core.Tracing;

[EventSource(Name = "Belvara.Rest")]
public sealed class RestTracing : EventSource
{
    /// <summary>
    /// Callers write through this single static instance.
    /// </summary>
    public static readonly RestTracing Log = new RestTracing();

    private RestTracing() { }

    [Event(1)]
    public void Init()
    {
        WriteEvent(1);
    }

    [Event(2, Opcode = EventOpcode.Start)]
    public void BelvaraCallStart(bool disableServerCertificateValidation)
    {
        WriteEvent(2, disableServerCertificateValidation);
    }

    [Event(3, Opcode = EventOpcode.Stop)]
    public void BelvaraCallStop()
    {
        WriteEvent(3);
    }

    [Event(4)]
    public void ResponseContentStart()
    {
        WriteEvent(4);
    }

    [NonEvent]
    public void ResponseContentStop(long size)
    {
        // The size is turned into display text before it is written, so event 5 carries a string,
        // not a number.
        ResponseContentStop(NumberFormatUtil.FormatSize(size));
    }

    [Event(5)]
    private void ResponseContentStop(string size)
    {
        WriteEvent(5, size);
    }

    [NonEvent]
    public void RequestStart(HttpRequestMessage request)
    {
        RequestStart(request.RequestUri!.Host, request.RequestUri.PathAndQuery, request.RequestUri.Port, request.RequestUri.Scheme, request.Method.ToString());
    }

    private void RequestStart(string host, string pathAndQuery, int port, string scheme, string method)
    {
        WriteEvent(6, host, pathAndQuery, port, scheme, method);
    }

    [Event(7, Opcode = EventOpcode.Stop)]
    public void BelvaraCallCancelled()
    {
        WriteEvent(7);
    }

    [NonEvent]
    public void StreamEventReceived(RestStreamedEventMessage data)
    {
        // Only the id and the event name are written, and the event data is left out of the trace.
        StreamEventReceived(data.Id, data.Event);
    }

    private void StreamEventReceived(string? id, string? @event)
    {
        WriteEvent(8, id, @event);
    }
}
