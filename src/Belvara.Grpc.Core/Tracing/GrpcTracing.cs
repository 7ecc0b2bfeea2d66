/*
 * Publishes the application's own gRPC call events through one shared EventSource instance.
 * Internal NonEvent overloads turn channel options, message sizes and HTTP requests into strings
 * and numbers. They then call private methods that write these values as events by id.
 */
using System.Diagnostics.Tracing;
using Grpc.Net.Client;
using Belvara.Common.Utils;
using Belvara.Grpc.Data.Models;

namespace Belvara.Grpc.Core.Tracing;

/// <summary>
/// Consumers subscribe to events from this source by the name "Belvara.Grpc".
/// </summary>
[EventSource(Name = "Belvara.Grpc")]
public sealed class GrpcTracing : EventSource
{
    /// <summary>
    /// The constructor is private, so this field is the only instance and every call site writes
    /// through it.
    /// </summary>
    public static readonly GrpcTracing Log = new();

    private GrpcTracing()
    {
    }

    [Event(1)]
    internal void Init()
    {
        WriteEvent(1);
    }

    [NonEvent]
    internal void BelvaraCallStart(IGrpcChannelOptions channelOptions)
    {
        BelvaraCallStart(channelOptions.Mode.ToString(), channelOptions.DisableServerCertificateValidation);
    }

    /// <summary>
    /// This Start opcode pairs with event 3, or with event 7 when the call is cancelled; both are
    /// marked Stop.
    /// </summary>
    [Event(2, Opcode = EventOpcode.Start)]
    private void BelvaraCallStart(string mode, bool disableServerCertificateValidation)
    {
        WriteEvent(2, mode, disableServerCertificateValidation);
    }

    [Event(3, Opcode = EventOpcode.Stop)]
    internal void BelvaraCallStop()
    {
        WriteEvent(3);
    }

    /// <summary>
    /// Sizes are written as formatted text, not as the raw byte count.
    /// </summary>
    [NonEvent]
    internal void MessageSent(int sizeInBytes)
    {
        MessageSent(NumberFormatUtil.FormatSize(sizeInBytes));
    }

    [NonEvent]
    internal void MessageReceived(int sizeInBytes)
    {
        MessageReceived(NumberFormatUtil.FormatSize(sizeInBytes));
    }

    [Event(4)]
    private void MessageSent(string size)
    {
        WriteEvent(4, size);
    }

    [Event(5)]
    private void MessageReceived(string size)
    {
        WriteEvent(5, size);
    }

    [NonEvent]
    internal void RequestStart(HttpRequestMessage request)
    {
        // RequestUri is assumed to be set; PathAndQuery keeps the query string, and the HTTP
        // method is written by name, such as POST.
        RequestStart(request.RequestUri!.Host, request.RequestUri.PathAndQuery, request.RequestUri.Port,
            request.RequestUri.Scheme, request.Method.ToString());
    }

    private void RequestStart(string host, string pathAndQuery, int port, string scheme, string method)
    {
        WriteEvent(6, host, pathAndQuery, port, scheme, method);
    }

    [Event(7, Opcode = EventOpcode.Stop)]
    internal void BelvaraCallCancelled()
    {
        WriteEvent(7);
    }
}
