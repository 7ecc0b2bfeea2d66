/*
 * Listens to in-process EventSource events and turns the ones that belong to the main activity, or
 * to activities that descend from it, into trace and timing messages. OnEventWritten filters
 * events under a lock and queues them on channels. ProcessEvents is the single background
 * consumer: it pairs events with meta events, times Start/Stop pairs and calls the listener
 * callbacks. The needed order is to construct, call SetMessageListeners, then
 * StartListeningToEvents on the thread to trace, and finally StopListeningAndFlushEvents or
 * DisposeAsync.
 */
using System.Collections.Concurrent;
using System.Diagnostics.Tracing;
using System.Globalization;
using System.Threading.Channels;
using Belvara.Common;
using Belvara.Common.Extensions;
using Belvara.Core.Api.Tracing;
using Belvara.Core.Tracing;
using Belvara.Data.Api.Models;

namespace Belvara.Core.Tracing
{
    public sealed class EventTracer : EventListener, IAsyncDisposable
    {
        private const string BelvaraEventSourceNamePrefix = "Belvara";
        private const string TasksTplEventSourceName = "System.Threading.Tasks.TplEventSource";
        private const EventKeywords TasksFlowActivityIds = (EventKeywords)0x80;
        /// <summary>
        /// The longest time ProcessEvents waits for a meta event; after that the real event is
        /// reported without it.
        /// </summary>
        private static readonly TimeSpan MetaEventMaxWaitTime = TimeSpan.FromSeconds(1);

        /// <summary>
        /// Written under _eventProcessorLock and read only by ProcessEvents, so queue order matches
        /// the order in which events were accepted.
        /// </summary>
        private readonly Channel<EventWrittenEventArgs> _events = Channel.CreateUnbounded<EventWrittenEventArgs>();
        /// <summary>
        /// Read and written only on the ProcessEvents loop. A second Start with the same activity
        /// ID replaces the first one.
        /// </summary>
        private readonly Dictionary<Guid, EventWithId> _startEventsByActivityId = [];
        /// <summary>
        /// Keys are fixed in the constructor from the configs flagged HasMetaEvent, the same flag
        /// tested before every lookup. Each channel holds meta events in arrival order.
        /// </summary>
        private readonly ConcurrentDictionary<string, Channel<EventWrittenEventArgs>> _belvaraMetaEventsForMetaEvent;
        private readonly object _eventProcessorLock = new();
        /// <summary>
        /// Only grows: it is seeded with the main activity ID and widened by every accepted event.
        /// </summary>
        private readonly HashSet<Guid> _allowedActivityIds = [];
        private readonly Guid _mainActivityId = Guid.NewGuid();
        private bool _constructorInitialized;
        /// <summary>
        /// Field initializers run before the base EventListener constructor, so this list exists
        /// when the base constructor calls OnEventSourceCreated, while InvokerEventTracer and the
        /// meta channels do not exist yet.
        /// </summary>
        private readonly List<EventSource> _preConstructorEventSources = [];
        private bool _listeningToEvents;
        private Action<TraceMessage>? _onTraceMessage;
        private Action<TimingMessage>? _onTimingMessage;
        private Task? _eventListenerTask;
        /// <summary>
        /// Volatile because the pause handle can flip it while events are written on other threads.
        /// </summary>
        private volatile bool _ignoreNonBelvaraEvents = false;
        /// <summary>
        /// Start time of the first timing message, used as the zero point for all timing offsets.
        /// </summary>
        private DateTime? _firstTimingMessageTimeStamp;

        public InvokerEventTracer InvokerEventTracer { get; }

        public EventTracer(InvokerEventTracer invokerEventTracer)
        {
            InvokerEventTracer = invokerEventTracer;
            InvokerEventTracer.MainActivityId = _mainActivityId;

            _belvaraMetaEventsForMetaEvent = new();
            foreach (var eventType in InvokerEventTracer.EventTypeConfigs
                .Where(x => x.Value.Flags.HasFlag(EventTypeTracingFlags.HasMetaEvent))
                .Select(x => x.Key))
            {
                _belvaraMetaEventsForMetaEvent[eventType] = Channel.CreateUnbounded<EventWrittenEventArgs>();
            }

            // Set before the replay so that the buffered sources take the normal enabling path.
            _constructorInitialized = true;
            foreach (var preEventSource in _preConstructorEventSources)
            {
                OnEventSourceCreated(preEventSource);
            }
            _preConstructorEventSources.Clear();
        }

        public void StartListeningToEvents()
        {
            // It is important that we do this here and not on new Tasks etc. This would end up in different
            // ActivityID scopes...
            EventSource.SetCurrentThreadActivityId(_mainActivityId);
            // Allowing the main ID lets events on this thread pass the filter, and through them
            // the activities they start.
            _allowedActivityIds.Add(_mainActivityId);

            _listeningToEvents = true;
            // The task is kept so that StopListeningAndFlushEvents can await the draining of the
            // queue.
            _eventListenerTask = ProcessEvents();
        }

        public void SetMessageListeners(
            Action<TraceMessage> traceMessageListener,
            Action<TimingMessage> timingMessageListener)
        {
            // Both callbacks run on the ProcessEvents loop. A callback that was never set makes
            // its messages be dropped.
            _onTraceMessage = traceMessageListener;
            _onTimingMessage = timingMessageListener;
        }

        public IDisposable PauseNonBelvaraEvents()
        {
            _ignoreNonBelvaraEvents = true;

            // While the handle is not disposed, non-Belvara events and all meta events are dropped
            // in OnEventWritten.
            return new DisposableWrapper(() => _ignoreNonBelvaraEvents = false);
        }

        public async Task StopListeningAndFlushEvents()
        {
            // Makes repeated stops, such as DisposeAsync after an explicit stop, do nothing.
            if (!_listeningToEvents) return;

            _listeningToEvents = false;
            // Completing the writer lets ReadAllAsync finish once the queued events are drained.
            _events.Writer.TryComplete();
            foreach (var channel in _belvaraMetaEventsForMetaEvent.Values)
            {
                // Completing the meta channels makes a pending meta read end with
                // ChannelClosedException, so the last real events are still reported.
                channel.Writer.TryComplete();
            }

            // When this returns, every queued event has reached the callbacks.
            await (_eventListenerTask ?? Task.CompletedTask);
        }

        public async ValueTask DisposeAsync()
        {
            await StopListeningAndFlushEvents();

            // Dispose, inherited from EventListener, runs only after the flush, so no accepted
            // event is lost.
            Dispose();
        }

        protected override void OnEventSourceCreated(EventSource eventSource)
        {
            if (!_constructorInitialized)
            {
                // we have to add this logic here, otherwise indexes are shifted from the constructor.
                _preConstructorEventSources.Add(eventSource);
                return;
            }

            if (IsBelvaraEventSource(eventSource))
            {
                EnableEvents(eventSource, EventLevel.LogAlways);
            }
            else if (eventSource.Name == TasksTplEventSourceName)
            {
                // make sure that TPL copys the Activity IDs to new ones, otherwise .Wait() etc. are not working
                EnableEvents(eventSource, EventLevel.LogAlways, TasksFlowActivityIds);
            }
            else if (InvokerEventTracer.ShouldEnableEventSource(eventSource))
            {
                EnableEvents(eventSource, EventLevel.LogAlways);
            }
        }

        protected override void OnEventWritten(EventWrittenEventArgs eventData)
        {
            // Events that arrive before StartListeningToEvents or after stopping are dropped.
            if (!_listeningToEvents || eventData?.EventName is null) return;

            var isBelvaraEvent = IsBelvaraEventSource(eventData.EventSource);

            // Events from other sources pass only with the Logged flag and while not paused.
            if (!isBelvaraEvent && (_ignoreNonBelvaraEvents || !EventTypeConfigHasFlag(eventData.EventName, EventTypeTracingFlags.Logged))) return;

            lock (_eventProcessorLock)
            {
                if (!_allowedActivityIds.Contains(eventData.ActivityId) && !_allowedActivityIds.Contains(eventData.RelatedActivityId))
                {
                    // this event does not belong to the activity ID's we have to keep track of, skip it!
                    return;
                }

                // Allowing is transitive. For example, a Start event with ActivityId A and
                // RelatedActivityId equal to the main ID passes the check, A is added, and later
                // events under A or its children pass too.
                AllowActivityId(eventData.ActivityId);
                AllowActivityId(eventData.RelatedActivityId);

                // Hidden events still widen the allowed set, because the IDs are added before this
                // check.
                if (EventTypeConfigHasFlag(eventData.EventName, EventTypeTracingFlags.Hidden)) return;

                if (isBelvaraEvent && EventTypeConfigHasFlag(eventData.EventName, EventTypeTracingFlags.HasMetaEvent))
                {
                    // Meta events are dropped with meta processing off, and whenever the real events
                    // they belong to are dropped, so none is left over for a later real event.
                    if (!InvokerEventTracer.MetaEventProcessingEnabled
                        || _ignoreNonBelvaraEvents
                        || !EventTypeConfigHasFlag(eventData.EventName, EventTypeTracingFlags.Logged)) return;

                    // Only Belvara events are routed here, so a meta event is a Belvara event that
                    // shares its name with a queued non-Belvara event.
                    _belvaraMetaEventsForMetaEvent[eventData.EventName].Writer.TryWrite(eventData);
                }
                else
                {
                    _events.Writer.TryWrite(eventData);
                }
            }
        }

        private async Task ProcessEvents()
        {
            await foreach (var eventData in _events.Reader.ReadAllAsync())
            {
                // With meta processing off, or without the HasMetaEvent flag, the event is
                // reported alone.
                if (!InvokerEventTracer.MetaEventProcessingEnabled
                    || eventData.EventName is null
                    || !EventTypeConfigHasFlag(eventData.EventName, EventTypeTracingFlags.HasMetaEvent))
                {
                    ProcessEvent(eventData);
                    continue;
                }

                var metaEventChannel = _belvaraMetaEventsForMetaEvent[eventData.EventName];
                try
                {
                    using var cts = new CancellationTokenSource();
                    cts.CancelAfter(MetaEventMaxWaitTime);
                    // The oldest meta event of the same name is taken. While it waits, later
                    // events in the queue are held back.
                    var metaEvent = await metaEventChannel.Reader.ReadAsync(cts.Token);

                    ProcessEvent(eventData, metaEvent);
                }
                catch (OperationCanceledException)
                {
                    ProcessEvent(eventData);
                }
                catch (ChannelClosedException)
                {
                    ProcessEvent(eventData);
                }
            }
        }

        private void ProcessEvent(EventWrittenEventArgs eventData)
        {
            // The fresh ID lets a Stop timing message refer back to its Start through
            // StartEventId.
            var newEntry = new EventWithId(Guid.NewGuid(), eventData);
            // Start/Stop matching runs before the message is built so that a Stop carries its
            // duration.
            var startEventWithId = ProcessOpCodeEvents(newEntry);

            var details = BuildDetails(eventData);
            ProcessTraceMessage(newEntry, startEventWithId, details);
        }

        private void ProcessEvent(EventWrittenEventArgs realEvent, EventWrittenEventArgs metaEvent)
        {
            var newEntry = new EventWithId(Guid.NewGuid(), realEvent);
            var startEventWithId = ProcessOpCodeEvents(newEntry);

            var details = BuildDetails(realEvent, metaEvent);
            ProcessTraceMessage(newEntry, startEventWithId, details);
        }

        private void ProcessTraceMessage(
            EventWithId eventData,
            EventWithId? startEvent,
            Dictionary<string, object?> details)
        {
            var timeStamp = eventData.Event.TimeStamp.ToLocalTime();
            // This is null unless a matching Start was found. For example, a Start at 10:00:00.100
            // and a Stop at 10:00:00.350 give 250 ms.
            var duration = eventData.Event.TimeStamp - startEvent?.Event.TimeStamp;
            var message = new TraceMessage
            {
                EventName = eventData.Event.EventName ?? string.Empty,
                TimeStamp = timeStamp,
                FormattedTimeStamp = timeStamp.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture),
                Duration = duration,
                DurationMillis = duration?.TotalMilliseconds,
                Details = details
            };
            _onTraceMessage?.Invoke(message);

            // A timing message needs the Timed flag in addition to the trace message.
            if (EventTypeConfigHasFlag(eventData.Event.EventName, EventTypeTracingFlags.Timed))
            {
                _onTimingMessage?.Invoke(CreateTimingMessage(eventData, startEvent, message));
            }
        }

        private EventWithId? ProcessOpCodeEvents(EventWithId eventData)
        {
            switch (eventData.Event.Opcode)
            {
                case EventOpcode.Start:
                    // The start is remembered by activity ID until a Stop with the same ID
                    // arrives.
                    _startEventsByActivityId[eventData.Event.ActivityId] = eventData;
                    InvokerEventTracer.OnStartEvent(eventData.Event);
                    break;

                case EventOpcode.Stop:
                    // A Stop with no stored Start returns null, so its message has no duration.
                    if (_startEventsByActivityId.Remove(eventData.Event.ActivityId, out var startEvent))
                    {
                        var eventDuration = eventData.Event.TimeStamp - startEvent.Event.TimeStamp;
                        InvokerEventTracer.OnStopEvent(eventData.Event, eventDuration);
                        return startEvent;
                    }
                    break;
            }

            return null;
        }

        private Dictionary<string, object?> BuildDetails(EventWrittenEventArgs realEvent, EventWrittenEventArgs metaEvent)
        {
            var details = BuildDetails(realEvent);
            // The meta event's details are merged into the real event's details.
            details.AddOrReplaceRange(BuildDetails(metaEvent));

            return details;
        }

        private Dictionary<string, object?> BuildDetails(EventWrittenEventArgs eventData)
        {
            // Payload names and values are paired by index, and null or empty-string values are
            // dropped. For example, names [Path, Note] with values ["a.txt", ""] give {Path:
            // "a.txt"}. An event without payload names gives an empty dictionary.
            var details = eventData.PayloadNames?
                .Select((name, idx) => new KeyValuePair<string, object?>(name, eventData.Payload?[idx]))
                .Where(kvp => kvp.Value is not null && kvp.Value is not string { Length: 0 })
                .ToDictionary(kvp => kvp.Key, kvp => kvp.Value)
                ?? [];

            // InvokerEventTracer can change the dictionary in place before it is used.
            InvokerEventTracer.AdjustDetails(eventData, details);
            return details;
        }

        private bool IsBelvaraEventSource(EventSource eventSource)
        {
            // The match is an ordinal, case-sensitive prefix check.
            return eventSource.Name.StartsWith(BelvaraEventSourceNamePrefix, StringComparison.Ordinal);
        }

        private bool EventTypeConfigHasFlag(string? eventName, EventTypeTracingFlags flag)
        {
            // Every bit of the flag must be set. An unknown or null event name gives false.
            return eventName is not null
                && InvokerEventTracer.EventTypeConfigs.TryGetValue(eventName, out var config)
                && (config.Flags & flag) == flag;
        }

        private void AllowActivityId(Guid activityId)
        {
            // Events without an activity carry Guid.Empty; allowing it would let all such events
            // through.
            if (activityId == Guid.Empty) return;
            _allowedActivityIds.Add(activityId);
        }

        private TimingMessage CreateTimingMessage(EventWithId eventData, EventWithId? startEvent, TraceMessage traceMessage)
        {
            // ProcessTraceMessage calls this only for Timed events, so a config exists for the
            // event name and the null-forgiving use below holds.
            InvokerEventTracer.EventTypeConfigs.TryGetValue(traceMessage.EventName, out var tracingConfig);

            var duration = traceMessage.Duration ?? TimeSpan.Zero;
            var endTimeStamp = eventData.Event.TimeStamp.ToLocalTime();
            var startTimeStamp = endTimeStamp - duration;
            // The first call fixes the baseline. An event that started earlier gets a negative
            // offset.
            var firstEventTimeStamp = _firstTimingMessageTimeStamp ??= startTimeStamp;

            var isPointInTime = EventTypeConfigHasFlag(eventData.Event.EventName, EventTypeTracingFlags.TimedPointInTime);

            // A Start event has no duration yet, so it is sent as Running at its own time.
            if (eventData.Event.Opcode == EventOpcode.Start)
            {
                return new TimingMessage
                {
                    EventId = eventData.Id,
                    Label = tracingConfig!.TimingLabel ?? eventData.Event.EventName ?? string.Empty,
                    Start = endTimeStamp,
                    StartOffsetMillis = (int)(startTimeStamp - firstEventTimeStamp).TotalMilliseconds,
                    Running = true
                };
            }

            // Start is derived as end minus duration. For example, with the baseline at
            // 10:00:00.000, a Stop at 10:00:02.500 with a 500 ms duration gives Start
            // 10:00:02.000, StartOffsetMillis 2000 and EndOffsetMillis 2500. The int casts
            // truncate fractions of a millisecond.
            return new TimingMessage
            {
                EventId = eventData.Id,
                StartEventId = startEvent?.Id,
                Label = tracingConfig!.TimingLabel ?? eventData.Event.EventName ?? string.Empty,
                Start = startTimeStamp,
                End = endTimeStamp,
                StartOffsetMillis = (int)(startTimeStamp - firstEventTimeStamp).TotalMilliseconds,
                EndOffsetMillis = (int)(endTimeStamp - firstEventTimeStamp).TotalMilliseconds,
                IsPointInTime = isPointInTime
            };
        }
    }

    /// <summary>
    /// Pairs an event with the ID it is given while it is processed.
    /// </summary>
    public record EventWithId(Guid Id, EventWrittenEventArgs Event);
}
