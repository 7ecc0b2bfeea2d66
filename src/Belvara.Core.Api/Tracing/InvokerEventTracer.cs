/*
 * Base for per-invocation tracers working on EventSource events. A subclass decides which event
 * sources to enable; AdjustDetails rewrites an event's detail dictionary in place, dropping some
 * fields and reformatting others, and OnStartEvent and OnStopEvent are empty hooks for subclasses.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.Net.Sockets;
using System.Security.Authentication;
using Belvara.Common.Utils;
using Belvara.Common.Extensions;

namespace Belvara.Core.Api.Tracing;

public abstract class InvokerEventTracer(IReadOnlyDictionary<string, EventTypeTracingConfig> eventTypeConfigs)
{
    public bool MetaEventProcessingEnabled { get; set; }

    public Guid MainActivityId { get; set; }

    public IReadOnlyDictionary<string, EventTypeTracingConfig> EventTypeConfigs { get; } = eventTypeConfigs;

    public abstract bool ShouldEnableEventSource(EventSource eventSource);

    /// <summary>
    /// Only fills an empty activity id; a thread that already has one keeps it, even if it differs
    /// from MainActivityId.
    /// </summary>
    public void EnsureCorrectActivityIdOnCurrentThread()
    {
        // We need to ensure the correct activity ID is set on this thread, because some events
        // might be fired without this id. For example, the "Connecting" event is sometimes
        // not propagated to us, only in .NET 8+.
        if (EventSource.CurrentThreadActivityId == Guid.Empty)
        {
            EventSource.SetCurrentThreadActivityId(MainActivityId);
        }
    }

    /// <summary>
    /// Edits details in place by event name; any other name leaves the dictionary untouched.
    /// </summary>
    public virtual void AdjustDetails(EventWrittenEventArgs eventData, IDictionary<string, object?> details)
    {
        switch (eventData.EventName)
        {
            // Drops every detail, so this event reports none.
            case "HandshakeStart":
                details.Clear();
                break;

            // Runs only when protocol exists; the value is unboxed to SslProtocols and replaced by
            // its name, e.g. Tls12.
            case "HandshakeStop":
                if (details.ContainsKey("protocol"))
                {
                    details["protocol"] = ((SslProtocols)details["protocol"]!).ToString();
                }
                break;

            // Rewrites address to a plain IP string only when it parses as an IPv4 or IPv6 socket
            // address; otherwise it stays as it was.
            case "ConnectStart":
                if (details.TryGetValue("address", out var address)
                    && address is string addressString
                    && SocketAddressParser.TryParse(addressString, out var socketAddress)
                    && socketAddress.Family is AddressFamily.InterNetwork or AddressFamily.InterNetworkV6)
                {
                    details["address"] = socketAddress.GetIpAddress().ToString();
                }

                break;

            // Removes the connection identity fields, then merges versionMajor 2 and versionMinor
            // 0 into version "2.0"; if either is missing, nothing merges and the present one
            // stays.
            case "ConnectionEstablished":
                details.Remove("connectionId");
                details.Remove("host");
                details.Remove("port");
                details.Remove("remoteAddress");
                details.Remove("scheme");
                if (details.TryGetValue("versionMajor", out var versionMajor)
                    && details.TryGetValue("versionMinor", out var versionMinor))
                {
                    details.Remove("versionMajor");
                    details.Remove("versionMinor");
                    details["version"] = $"{versionMajor}.{versionMinor}";
                }
                break;

            // Drops the version fields and keeps the other request details.
            case "RequestStart":
                details.Remove("versionMajor");
                details.Remove("versionMinor");
                details.Remove("versionPolicy");
                break;

            case "RequestStop":
                details.Remove("statusCode");
                break;

            // Only a boxed long contentLength becomes a formatted size entry; other types keep
            // contentLength.
            case "RequestContentStop":
                if (details.TryGetValue("contentLength", out var contentLengthObj)
                    && contentLengthObj is long contentLength)
                {
                    details["size"] = NumberFormatUtil.FormatSize(contentLength);
                    details.Remove("contentLength");
                }

                break;

            case "RequestHeadersStart":
                details.Remove("connectionId");
                break;
        }
    }

    public virtual void OnStartEvent(EventWrittenEventArgs eventData)
    {
        // Do nothing by default
    }

    /// <summary>
    /// No-op hook for subclasses; duration is nullable, so overrides must handle a missing value.
    /// </summary>
    public virtual void OnStopEvent(EventWrittenEventArgs eventData, TimeSpan? duration)
    {
        // Do nothing by default
    }
}
