/*
 * Polls the clipboard. Each Check call reads the text and raises ClipboardContentChanged, marked
 * external, only when the text differs ordinally from the previous read and is not null. A failed
 * read counts as null, and only the first failure per instance is logged.
 */
using Microsoft.Extensions.Logging;
using TextCopy;

namespace Belvara.Core.Clipboard;

public class ClipboardEvents
{
    private readonly IClipboard _clipboard;
    private readonly ILogger<ClipboardEvents> _logger;

    private string? _lastText;

    public ClipboardEvents(IClipboard clipboard, ILogger<ClipboardEvents> logger)
    {
        _clipboard = clipboard;
        _logger = logger;
    }

    public event EventHandler<DataEventArgs<string>>? ClipboardContentChanged;
    private bool _firstException = true;

    public async Task Check()
    {
        var text = await TryGetText();

        if (string.Equals(text, _lastText, StringComparison.Ordinal))
        {
            return;
        }

        // A failed read also stores null here, so a sequence of "a", then a failure, then "a"
        // again raises the event a second time for "a".
        _lastText = text;
        if (text != null)
        {
            this.ClipboardContentChanged?.Invoke(this,
                new DataEventArgs<string>(text, true)
            );
        }
    }

    private async Task<string?> TryGetText()
    {
        try
        {
            return await _clipboard.GetTextAsync();
        }
        catch (Exception ex)
        {
            // Logs once per instance and then stays silent, so repeated failed polls do not flood
            // the log.
            if (_firstException)
            {
                _logger.LogError(ex, "Error getting clipboard text");
                _firstException = false;
            }

            return null;
        }
    }
}
