/*
 * Adapts an optional terminal to IVerboseTerminal. Stream and redirection members go to the
 * terminal when it is also an IConsole, and to the fallback console when it is null or not one.
 * Colour and cursor members act on the terminal only.
 */
using System.CommandLine;
using System.CommandLine.IO;
using System.CommandLine.Rendering;
using Belvara.Cli.Api;

namespace Belvara.Cli.Verbose;

public class VerboseDelegateTerminal(ITerminal? terminal, IConsole fallbackConsole) : IVerboseTerminal
{
    public IStandardStreamWriter Out => (terminal as IConsole ?? fallbackConsole).Out;

    public bool IsOutputRedirected => (terminal as IConsole ?? fallbackConsole).IsOutputRedirected;

    public IStandardStreamWriter Error => (terminal as IConsole ?? fallbackConsole).Error;

    public bool IsErrorRedirected => (terminal as IConsole ?? fallbackConsole).IsErrorRedirected;

    public bool IsInputRedirected => (terminal as IConsole ?? fallbackConsole).IsInputRedirected;

    /// <summary>
    /// With no terminal, these cursor and colour calls do nothing.
    /// </summary>
    public void ResetColor() => terminal?.ResetColor();

    public void Clear() => terminal?.Clear();

    public void SetCursorPosition(int left, int top) => terminal?.SetCursorPosition(left, top);

    public void HideCursor() => terminal?.HideCursor();

    public void ShowCursor() => terminal?.ShowCursor();

    public ConsoleColor BackgroundColor
    {
        // With no terminal, the getters report Black, White and 0, the same defaults
        // VerboseNoOpTerminal starts with, and the setters are ignored.
        get => terminal?.BackgroundColor ?? ConsoleColor.Black;
        set
        {
            if (terminal is not null)
                terminal.BackgroundColor = value;
        }
    }

    public ConsoleColor ForegroundColor
    {
        get => terminal?.ForegroundColor ?? ConsoleColor.White;
        set
        {
            if (terminal is not null)
                terminal.ForegroundColor = value;
        }
    }

    public int CursorLeft
    {
        get => terminal?.CursorLeft ?? 0;
        set
        {
            if (terminal is not null)
                terminal.CursorLeft = value;
        }
    }

    public int CursorTop
    {
        get => terminal?.CursorTop ?? 0;
        set
        {
            if (terminal is not null)
                terminal.CursorTop = value;
        }
    }
}
