/*
 * Builds text line by line and writes the indent string once per nesting level at the start of
 * each line. Indentation is written only when the first non-empty text of a line arrives, so an
 * Indent or Dedent made before that text still applies to the line, and blank lines get no
 * indentation.
 */
using System.Text;

namespace Belvara.Common.Utils;

public class IndentionStringBuilder(string indention)
{
    private readonly StringBuilder _sb = new();
    private int _level;
    private bool _atLineStart = true;

    public IndentionStringBuilder Append(string text)
    {
        if (text.Length == 0)
        {
            return this;
        }

        if (_atLineStart)
        {
            for (var i = 0; i < _level; i++)
            {
                _sb.Append(indention);
            }

            _atLineStart = false;
        }

        _sb.Append(text);
        return this;
    }

    public IndentionStringBuilder Append(char c) => Append(c.ToString());

    public IndentionStringBuilder Append(int value) => Append(value.ToString(System.Globalization.CultureInfo.InvariantCulture));

    public IndentionStringBuilder AppendLine(string? text = null)
    {
        Append(text ?? string.Empty);
        _sb.AppendLine();
        _atLineStart = true;
        return this;
    }

    public IndentionStringBuilder Indent()
    {
        _level++;
        return this;
    }

    public IndentionStringBuilder Dedent()
    {
        // Extra Dedent calls stop at level zero instead of going negative.
        _level = Math.Max(0, _level - 1);
        return this;
    }

    public IndentionStringBuilder RemoveLast(int count)
    {
        // Counts raw characters, including indentation and line endings; a count larger than the
        // length empties the buffer.
        _sb.Length -= Math.Min(count, _sb.Length);
        return this;
    }

    public override string ToString() => _sb.ToString();
}
