/*
 * Configures tracing for REST invocations: a fixed table maps event names to how each is traced,
 * and only System.Net event sources are switched on. The Start and Stop names of each phase map to
 * the same timing label, such as the connection or DNS resolution label. ConnectionEstablished,
 * RequestStop and Redirect are only logged, RequestStart carries metadata, and StreamEventReceived
 * is a single timed point rather than a pair.
 */
using System.Diagnostics.Tracing;
using Belvara.Core.Api.Tracing;
using Belvara.Rest.Core.Resources;

namespace Belvara.Rest.Core.Tracing;

public class RestInvokerTracer : InvokerEventTracer
{
    private const string SystemNetEventSourcePrefix = "System.Net";

    private static readonly IReadOnlyDictionary<string, EventTypeTracingConfig> RestEventTypeConfigs = new Dictionary<string, EventTypeTracingConfig>
    {
        { "ConnectStart", EventTypeTracingConfig.Timed(Strings.Timing_Connection) },
        { "ConnectStop", EventTypeTracingConfig.Timed(Strings.Timing_Connection) },
        { "HandshakeStart", EventTypeTracingConfig.Timed(Strings.Timing_Handshake) },
        { "HandshakeStop", EventTypeTracingConfig.Timed(Strings.Timing_Handshake) },
        { "ConnectionEstablished", EventTypeTracingConfig.Logged },
        { "ResolutionStart", EventTypeTracingConfig.Timed(Strings.Timing_DnsResolution) },
        { "ResolutionStop", EventTypeTracingConfig.Timed(Strings.Timing_DnsResolution) },
        { "RequestStart", EventTypeTracingConfig.WithMeta },
        { "RequestStop", EventTypeTracingConfig.Logged },
        { "Redirect", EventTypeTracingConfig.Logged },
        { "RequestHeadersStart", EventTypeTracingConfig.Timed(Strings.Timing_RequestHeader) },
        { "RequestHeadersStop", EventTypeTracingConfig.Timed(Strings.Timing_RequestHeader) },
        { "RequestContentStart", EventTypeTracingConfig.Timed(Strings.Timing_RequestContent) },
        { "RequestContentStop", EventTypeTracingConfig.Timed(Strings.Timing_RequestContent) },
        { "ResponseHeadersStart", EventTypeTracingConfig.Timed(Strings.Timing_ResponseHeader) },
        { "ResponseHeadersStop", EventTypeTracingConfig.Timed(Strings.Timing_ResponseHeader) },
        { "ResponseContentStart", EventTypeTracingConfig.Timed(Strings.Timing_ResponseContent) },
        { "ResponseContentStop", EventTypeTracingConfig.Timed(Strings.Timing_ResponseContent) },
        { "StreamEventReceived", EventTypeTracingConfig.TimedPointInTime(Strings.Timing_StreamedEventReceived) },
    };

    /// <summary>
    /// Every tracer instance passes the same static table to the base class.
    /// </summary>
    public RestInvokerTracer() : base(RestEventTypeConfigs) { }

    /// <summary>
    /// Only sources whose name starts with the prefix are enabled, so events from other sources,
    /// including Belvara.Rest, are not enabled by this check.
    /// </summary>
    public override bool ShouldEnableEventSource(EventSource eventSource)
    {
        // Ordinal comparison is case-sensitive, so a source whose name starts with system.net in
        // lower case would not match.
        return eventSource.Name.StartsWith(SystemNetEventSourcePrefix, StringComparison.Ordinal);
    }
}
