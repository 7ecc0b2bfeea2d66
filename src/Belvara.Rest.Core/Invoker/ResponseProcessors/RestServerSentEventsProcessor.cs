/*
 * Parses a server-sent-events byte stream into events and passes each one to a callback and an
 * optional script hook. Append decodes each chunk as UTF-8 and appends it to the unfinished text
 * carried over from before. It then scans character by character: a colon splits label from value,
 * a non-empty line sets the id, event or data field, and an empty line flushes the event. After
 * each chunk, the text from the current line's start is kept and the indexes are rebased onto it.
 * DisposeAsync handles a last line with no trailing newline and flushes the final event, so it is
 * called after the last Append.
 */
using System.Text;
using Belvara.Rest.Core.Operations.ResponseFormatters;
using Belvara.Rest.Core.Scripting;
using Belvara.Rest.Core.Tracing;
using Belvara.Rest.Core.Utils;
using Belvara.Rest.Data.Models;

namespace Belvara.Rest.Core.Invoker.ResponseProcessors;

internal class RestServerSentEventsProcessor : IRestResponseProcessor, IAsyncDisposable
{
    private readonly Action<RestStreamedEventMessage> _onEvent;
    private readonly RestOperationScriptApi? _scriptApi;
    private readonly ResponseFormatter _formatter;
    private readonly DateTime _started;

    private ServerSentEvent _currentEvent = new(null, null, null, RestResponseContentType.Unknown, TimeSpan.Zero);

    /// <summary>
    /// Index where the current line starts in the combined text.
    /// </summary>
    private int _labelStart;
    /// <summary>
    /// Index of the line's first colon, or negative while none has been seen.
    /// </summary>
    private int _labelEnd = -1;
    /// <summary>
    /// Next character to scan. It survives across chunks so text that was already scanned is not
    /// rescanned.
    /// </summary>
    private int _processingIndex;

    private string _previousValue = string.Empty;

    private readonly Decoder _decoder = Encoding.UTF8.GetDecoder();

    internal RestServerSentEventsProcessor(
        Action<RestStreamedEventMessage> onEvent,
        RestOperationScriptApi? scriptApi,
        DateTime started,
        ResponseFormatter formatter)
    {
        _onEvent = onEvent;
        _scriptApi = scriptApi;
        _started = started;
        _formatter = formatter;
    }

    public async Task Append(ReadOnlyMemory<byte> data)
    {
        // The decoder keeps the bytes of a multi-byte character split across chunks until the
        // rest arrives.
        var chars = new char[_decoder.GetCharCount(data.Span, false)];
        var count = _decoder.GetChars(data.Span, chars, false);
        // Example: carried-over "data: hel" plus a chunk "lo\n" gives "data: hello\n".
        var combined = _previousValue + new string(chars, 0, count);

        while (_processingIndex < combined.Length)
        {
            var c = combined[_processingIndex];

            switch (c)
            {
                case '\n':
                    // An empty line ends the event, so the empty line is never parsed as a
                    // label.
                    if (combined.AsSpan(_labelStart, _processingIndex - _labelStart).TrimEnd('\r').IsEmpty)
                    {
                        await Flush();
                        ResetLabelStartEnd();
                    }
                    else
                    {
                        AppendLabeledValue(combined);
                    }

                    break;
                case ':':
                    // Only the first colon splits the line, so "data: a:b" keeps "a:b" as the
                    // value.
                    if (_labelEnd < 0)
                    {
                        _labelEnd = _processingIndex;
                    }

                    break;
            }

            _processingIndex++;
        }

        // Shift the next value to start at 0 and rebase the indexes
        _previousValue = combined[_labelStart..];
        _processingIndex -= _labelStart;
        _labelEnd -= _labelStart;
        _labelStart = 0;
    }

    private void ResetLabelStartEnd()
    {
        _labelStart = _processingIndex + 1;
        _labelEnd = -1;
    }

    private void AppendLabeledValue(string data)
    {
        // With no colon on this line, the whole line is the label and the value is empty.
        var lineEnd = _processingIndex > _labelStart && data[_processingIndex - 1] == '\r' ? _processingIndex - 1 : _processingIndex;
        var label = data[_labelStart..(_labelEnd < 0 ? lineEnd : _labelEnd)];
        // Trim also drops a trailing '\r', so "data: x\r" gives the value "x".
        var value = _labelEnd < 0 ? string.Empty : data[(_labelEnd + 1).._processingIndex].Trim();

        _currentEvent = label switch
        {
            "id" => _currentEvent with { Id = value },
            "event" => _currentEvent with { Event = value },
            "data" => _currentEvent.Data is null ? _currentEvent with { Data = value } : _currentEvent with { Data = $"{_currentEvent.Data} {value}" },
            _ => _currentEvent
        };

        ResetLabelStartEnd();
    }

    public async ValueTask DisposeAsync()
    {
        // An unterminated final line is applied only if it has a colon after its first character.
        // A bare label with no colon is not applied.
        if (_labelEnd > 0 && _previousValue.Length > _labelEnd)
        {
            AppendLabeledValue(_previousValue);
        }

        await Flush();
    }

    private async Task Flush()
    {
        // A default event means nothing was set since the last flush, so consecutive blank lines
        // emit nothing.
        if (_currentEvent != default)
        {
            // Elapsed time is measured from the start time given to the constructor.
            var sinceStart = DateTime.Now - _started;
            var newEvent = _currentEvent with
            {
                GuessedContentType = RestContentTypeMapper.GuessContentType(_currentEvent.Data),
                SinceStart = sinceStart
            };

            await ProcessServerSentEvent(newEvent);
        }

        _currentEvent = default;
    }

    private async Task ProcessServerSentEvent(ServerSentEvent data)
    {
        var message = new RestStreamedEventMessage
        {
            Id = data.Id,
            Event = data.Event,
            Data = data.Data,
            FormattedData = _formatter.TryFormat(data.GuessedContentType, data.Data),
            DurationMillis = data.SinceStart.TotalMilliseconds,
            GuessedContentType = data.GuessedContentType
        };

        RestTracing.Log.StreamEventReceived(message);

        // The callback runs before the script hook is awaited.
        _onEvent(message);

        if (_scriptApi != null)
        {
            await _scriptApi.InvokeOnEventReceived(message);
        }
    }

    // ReSharper disable once NotAccessedPositionalProperty.Local
    private readonly record struct ServerSentEvent(
        string? Id,
        string? Event,
        string? Data,
        RestResponseContentType GuessedContentType,
        TimeSpan SinceStart);
}
