/*
 * Splits a bash-style command line into arguments. Line endings are normalized and backslash
 * continuations joined first. Then one character loop drives a mutable state object: quotes open
 * and close quoted runs, unquoted spaces (and optionally '=') end the current argument, and
 * everything else is appended. The first token is dropped as the program name.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Text.RegularExpressions;

namespace Belvara.Core.Curl;

public static class BashArgsParser
{
    private const char SingleQuote = '\'';
    private const char KeyValueSeparator = '=';
    private const char Quote = '"';
    private const char NullChar = '\0';
    private const char Space = ' ';
    private const char BashAsciiStringPrefix = '$';

    private static readonly Regex BashNewLine = new($@"\\ *{Regex.Escape(Environment.NewLine)}", RegexOptions.Multiline);

    public static IEnumerable<string> ParseArguments(string command, bool splitKeyValues = false)
    {
        // ReplaceLineEndings must run first because it converts every line ending to
        // Environment.NewLine, the only ending the continuation regex matches; each backslash,
        // trailing spaces and line ending then becomes one space.
        command = command.ReplaceLineEndings().Trim();
        command = BashNewLine.Replace(command, " ");

        // Skip the first argument, as it is the executable name (i.e. curl)
        return SplitArgs(command, splitKeyValues).Skip(1);
    }

    private static IEnumerable<string> SplitArgs(string command, bool splitKeyValues)
    {
        var state = new BashArgsParserState();

        foreach (var c in command)
        {
            switch (c)
            {
                case Quote when state.StartQuote == NullChar:
                    state.EnterQuote(Quote);
                    break;

                case Quote when state.StartQuote == Quote:
                    state.ClearQuote(c);
                    break;

                case SingleQuote when state.StartQuote == NullChar:
                    state.EnterQuote(SingleQuote);
                    break;

                case SingleQuote when state.StartQuote == SingleQuote:
                    state.ClearQuote(c);
                    break;

                case Space when state.StartQuote == NullChar:
                // With splitKeyValues set, an unquoted '=' separates like a space, so --data=x
                // yields "--data" and "x"; inside quotes both characters are kept.
                case KeyValueSeparator when state.StartQuote == NullChar && splitKeyValues:
                    {
                        if (state.BuildArgument(out var arg))
                        {
                            yield return arg;
                        }

                        break;
                    }

                default:
                    state.Append(c);
                    break;
            }
        }

        // Flushes the last argument, since the command normally ends without a trailing space.
        if (state.BuildArgument(out var rest))
        {
            yield return rest;
        }
    }

    [DebuggerDisplay("{_stringBuilder}")]
    private class BashArgsParserState
    {
        private readonly StringBuilder _stringBuilder = new();
        private bool _appendEndQuote;

        private char _previousChar;
        private bool _shouldUnescape;

        public char StartQuote { get; private set; }

        public void EnterQuote(char quote)
        {
            StartQuote = quote;

            // A quote right after '$' starts a bash $'...' string: the '$' is removed and the
            // whole argument is later passed through Regex.Unescape, so a literal \n becomes a
            // newline.
            if (_previousChar == BashAsciiStringPrefix)
            {
                _shouldUnescape = true;

                _stringBuilder.Remove(_stringBuilder.Length - 1, 1);
            }
            else if (_previousChar is NullChar or Space)
            {
                // Fine args can keep the quotes everywhere for it to work
            }
            else
            {
                // A quote in the middle of a word, as in --header="x y", is kept along with its
                // closing quote, while a quote that starts an argument is dropped.
                Append(quote);
                _appendEndQuote = true;
            }
        }

        public void ClearQuote(char c)
        {
            // A backslash-escaped double quote inside double quotes is kept without its backslash and
            // does not close the quote.
            if (c == Quote && EndsWithEscape())
            {
                _stringBuilder.Remove(_stringBuilder.Length - 1, 1);
                Append(c);
                return;
            }

            StartQuote = NullChar;

            if (_appendEndQuote)
            {
                Append(c);
                _appendEndQuote = false;
            }
        }

        /// <summary>
        /// Counts trailing backslashes: one or three mean the quote is escaped, while two are an
        /// escaped backslash, so the quote closes the string.
        /// </summary>
        private bool EndsWithEscape()
        {
            var count = 0;
            while (count < _stringBuilder.Length && _stringBuilder[_stringBuilder.Length - 1 - count] == '\\')
            {
                count++;
            }

            return count % 2 == 1;
        }

        public void Append(char c)
        {
            _previousChar = c;

            _stringBuilder.Append(c);
        }

        public bool BuildArgument(
            [NotNullWhen(true)] out string? arg)
        {
            // An empty buffer yields nothing, so repeated spaces give no empty arguments and a
            // quoted empty string "" is dropped too.
            if (_stringBuilder.Length == 0)
            {
                arg = null;
                return false;
            }

            arg = _stringBuilder.ToString();

            if (_shouldUnescape)
            {
                arg = Regex.Unescape(arg);
            }

            _stringBuilder.Clear();
            _shouldUnescape = false;
            _appendEndQuote = false;

            _previousChar = NullChar;
            StartQuote = NullChar;

            return true;
        }
    }
}
