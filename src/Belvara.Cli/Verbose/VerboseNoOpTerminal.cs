/*
 * Discards all verbose output but keeps colour and cursor values as plain properties, so each read
 * returns whatever was last set.
 */
using System.CommandLine.IO;
using System.CommandLine.Rendering;
using Belvara.Cli.Api;

namespace Belvara.Cli.Verbose;

public class VerboseNoOpTerminal : IVerboseTerminal
{
    /// <summary>
    /// Both streams share one writer whose Write ignores its input.
    /// </summary>
    public IStandardStreamWriter Out => NoOpStreamWriter.Instance;

    /// <summary>
    /// No stream is ever reported as redirected.
    /// </summary>
    public bool IsOutputRedirected => false;

    public IStandardStreamWriter Error => NoOpStreamWriter.Instance;

    public bool IsErrorRedirected => false;

    public bool IsInputRedirected => false;

    public void ResetColor()
    {
    }

    public void Clear()
    {
    }

    /// <summary>
    /// Only records the position, so later reads of CursorLeft and CursorTop return it.
    /// </summary>
    public void SetCursorPosition(int left, int top)
    {
        CursorLeft = left;
        CursorTop = top;
    }

    public void HideCursor()
    {
    }

    public void ShowCursor()
    {
    }

    /// <summary>
    /// Starts as ConsoleColor.Black, the enum's zero value.
    /// </summary>
    public ConsoleColor BackgroundColor { get; set; }

    public ConsoleColor ForegroundColor { get; set; } = ConsoleColor.White;

    public int CursorLeft { get; set; }

    public int CursorTop { get; set; }

    private class NoOpStreamWriter : IStandardStreamWriter
    {
        public static readonly IStandardStreamWriter Instance = new NoOpStreamWriter();

        private NoOpStreamWriter()
        {
        }

        public void Write(string value)
        {
        }
    }
}
