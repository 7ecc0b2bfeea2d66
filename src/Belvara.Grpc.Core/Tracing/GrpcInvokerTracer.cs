/*
 * Traces one gRPC call from runtime EventSource events. It enables only the Grpc.Net.Client source
 * and sources whose names start with System.Net. It hands the base class a table that says, per
 * event name, whether the event is logged, timed, hidden or carries metadata. CallStart and
 * CallStop from Grpc.Net.Client are each captured once into task completion sources, which
 * GetCallStartTime and GetCallDuration read, using fallback times when an event never arrived. The
 * factory decides which message event is dropped from timings, and FilterEventConfigs applies that
 * choice to a copy of the table.
 */
using System.Diagnostics.Tracing;
using Grpc.Core;
using Belvara.Common.Extensions;
using Belvara.Core.Api.Tracing;
using Belvara.Grpc.Core.Resources;

namespace Belvara.Grpc.Core.Tracing;

public class GrpcInvokerTracer : InvokerEventTracer
{
    private const string GrpcEventSourceName = "Grpc.Net.Client";
    private const string SystemNetEventSourcePrefix = "System.Net";

    /// <summary>
    /// Each Start/Stop pair is given the same timing label, for example ConnectStart and
    /// ConnectStop both use Timing_Connection, while RequestContentStart is hidden.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, EventTypeTracingConfig> GrpcEventTypeConfigs =
        new Dictionary<string, EventTypeTracingConfig>
        {
            // grpc events
            ["CallStart"] = EventTypeTracingConfig.Logged,
            ["CallStop"] = EventTypeTracingConfig.Logged,
            ["CallFailed"] = EventTypeTracingConfig.Logged,
            ["ResolutionStart"] = EventTypeTracingConfig.Timed(Strings.Timing_DnsResolution),
            ["ResolutionStop"] = EventTypeTracingConfig.Timed(Strings.Timing_DnsResolution),
            ["ConnectStart"] = EventTypeTracingConfig.Timed(Strings.Timing_Connection),
            ["ConnectStop"] = EventTypeTracingConfig.Timed(Strings.Timing_Connection),
            ["HandshakeStart"] = EventTypeTracingConfig.Timed(Strings.Timing_Handshake),
            ["HandshakeStop"] = EventTypeTracingConfig.Timed(Strings.Timing_Handshake),
            ["ConnectionEstablished"] = EventTypeTracingConfig.Logged,
            ["RequestHeadersStart"] = EventTypeTracingConfig.Timed(Strings.Timing_RequestHeader),
            ["RequestHeadersStop"] = EventTypeTracingConfig.Timed(Strings.Timing_RequestHeader),
            ["RequestContentStart"] = EventTypeTracingConfig.Hidden,
            ["RequestStart"] = EventTypeTracingConfig.WithMeta,
            ["RequestStop"] = EventTypeTracingConfig.Logged,
            ["MessageSent"] = EventTypeTracingConfig.TimedPointInTimeWithMeta(Strings.Timing_MessageSent),
            ["ResponseHeadersStart"] = EventTypeTracingConfig.Timed(Strings.Timing_ResponseHeader),
            ["ResponseHeadersStop"] = EventTypeTracingConfig.Timed(Strings.Timing_ResponseHeader),
            ["MessageReceived"] =
                EventTypeTracingConfig.TimedPointInTimeWithMeta(Strings.Timing_MessageReceived),
        };

    /// <summary>
    /// TrySetResult keeps only the first CallStart and CallStop seen; later ones leave the stored
    /// time unchanged.
    /// </summary>
    private readonly TaskCompletionSource<DateTimeOffset> _callStartTaskCompletionSource = new();
    private readonly TaskCompletionSource<DateTimeOffset> _callEndTaskCompletionSource = new();
    /// <summary>
    /// This is taken at construction and serves as the start-time fallback when no CallStart event
    /// is recorded.
    /// </summary>
    private readonly DateTimeOffset _callStartFallback;

    /// <summary>
    /// In a request/response call the single request goes out with the request itself, so its
    /// sent event says nothing about timing; in a client-streaming call the same holds for the
    /// single response. Such events are kept out of the timings.
    /// </summary>
    public GrpcInvokerTracer(TimeProvider timeProvider, bool requestResponse, bool clientStreaming)
        : base(FilterEventConfigs(requestResponse, clientStreaming))
    {
        _callStartFallback = timeProvider.GetLocalNow();
    }

    public DateTimeOffset GetCallStartTime()
    {
        return _callStartTaskCompletionSource.Task.GetResultOrFallback(_callStartFallback);
    }

    public TimeSpan GetCallDuration()
    {
        var start = GetCallStartTime();
        // The end fallback is the current local time, so with no recorded CallStop the result is
        // the time passed since the start value.
        var end = _callEndTaskCompletionSource.Task.GetResultOrFallback(DateTime.Now);

        return end - start;
    }

    public override bool ShouldEnableEventSource(EventSource eventSource)
    {
        // System.Net is matched by ordinal prefix and so covers every source under it, while the
        // gRPC source needs its exact name.
        return eventSource.Name.StartsWith(SystemNetEventSourcePrefix, StringComparison.Ordinal) ||
               eventSource.Name == GrpcEventSourceName;
    }

    public override void AdjustDetails(EventWrittenEventArgs eventData, IDictionary<string, object> details)
    {
        base.AdjustDetails(eventData, details);

        // The statusCode payload is unboxed to Grpc.Core.StatusCode and added as an extra status
        // detail, so for example 14 is shown as Unavailable; the number stays under statusCode.
        if (eventData.EventName == "CallFailed" && details.TryGetValue("statusCode", out var status))
        {
            details.Add("status", (StatusCode)status);
        }
    }

    public override void OnStartEvent(EventWrittenEventArgs eventData)
    {
        if (IsGrpcCallStartEvent(eventData))
        {
            // The event timestamp is converted to local time so that it compares with the local
            // fallback values.
            _callStartTaskCompletionSource.TrySetResult(eventData.TimeStamp.ToLocalTime());
        }
    }

    public override void OnStopEvent(EventWrittenEventArgs eventData, TimeSpan? duration)
    {
        // A CallStop is only taken as the call end when the base class supplies a duration for it.
        if (IsGrpcCallStopEvent(eventData) && duration is not null)
        {
            _callEndTaskCompletionSource.TrySetResult(eventData.TimeStamp.ToLocalTime());
        }
    }

    private bool IsGrpcCallStartEvent(EventWrittenEventArgs eventData)
    {
        return eventData.EventSource.Name == GrpcEventSourceName && eventData.EventName == "CallStart";
    }

    private bool IsGrpcCallStopEvent(EventWrittenEventArgs eventData)
    {
        return eventData.EventSource.Name == GrpcEventSourceName && eventData.EventName == "CallStop";
    }

    /// <summary>
    /// For unreliable message events, clears both Timed and TimedPointInTime on a copy, so the
    /// shared static table stays unchanged.
    /// </summary>
    private static IReadOnlyDictionary<string, EventTypeTracingConfig> FilterEventConfigs(
        bool isMessageSentEventUnreliable, bool isMessageReceivedEventUnreliable)
    {
        // With nothing to filter, the shared static table is returned without copying.
        if (!isMessageSentEventUnreliable && !isMessageReceivedEventUnreliable)
        {
            return GrpcEventTypeConfigs;
        }

        var eventTypeConfigs = new Dictionary<string, EventTypeTracingConfig>(GrpcEventTypeConfigs);

        if (isMessageSentEventUnreliable)
        {
            var messageSentConfig = eventTypeConfigs["MessageSent"];
            // The with expression builds a new config with Timed and TimedPointInTime cleared and
            // every other flag kept, so MessageSent stays in the table but leaves the timings.
            eventTypeConfigs["MessageSent"] = messageSentConfig with
            {
                Flags = messageSentConfig.Flags & ~EventTypeTracingFlags.Timed & ~EventTypeTracingFlags.TimedPointInTime,
            };
        }

        if (isMessageReceivedEventUnreliable)
        {
            // This is set for client-streaming calls, where the single response gives no separate
            // timing.
            var messageReceivedConfig = eventTypeConfigs["MessageReceived"];
            eventTypeConfigs["MessageReceived"] = messageReceivedConfig with
            {
                Flags = messageReceivedConfig.Flags & ~EventTypeTracingFlags.Timed & ~EventTypeTracingFlags.TimedPointInTime,
            };
        }

        return eventTypeConfigs;
    }
}
