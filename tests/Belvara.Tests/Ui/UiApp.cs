/*
 * Runs the desktop UI program as a child process in a temporary home directory whose config turns
 * off updates, background jobs and telemetry. Start launches it and queues each standard-output
 * line that begins with '{' as JSON. Send writes a numbered request and drains the queue until the
 * reply with that id arrives, moving every other line into Events. WaitForEvent pulls lines until
 * one matches, Stop closes input and gathers what is left, and Dispose also deletes the directory.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Belvara.Tests.Ui;

/// <summary>
/// Starts the desktop app's program on a temporary HOME and plays the page through the SpiderEye
/// stand-in: calls go in as JSON lines on standard input, results and events come out.
/// </summary>
public sealed class UiApp : IDisposable
{
    private BlockingCollection<JObject> _lines = [];
    private Process? _process;
    private int _id;

    public UiApp()
    {
        Directory.CreateDirectory(Path.Join(Root, ".config", "Belvara"));
        File.WriteAllText(Path.Join(Root, ".config", "Belvara", "belvara.config.json"),
            """{"DisableAutoUpdates":true,"DisableBackgroundJobs":true,"DisableTelemetry":true,"UserMessagesUrl":"http://127.0.0.1:9/"}""");
    }

    public string Root { get; } = Directory.CreateTempSubdirectory("belvara-ui-").FullName;

    /// <summary>Lines written without an id: navigations and client-service events.</summary>
    public List<JObject> Events { get; } = [];

    public StringBuilder Errors { get; } = new();

    public UiApp Start(string? project = null)
    {
        var start = new ProcessStartInfo("dotnet")
        {
            // The test's runtime config and deps carry every framework and package the app needs.
            ArgumentList = { "exec", "--runtimeconfig", Beside("Belvara.Tests.runtimeconfig.json"), "--depsfile", Beside("Belvara.Tests.deps.json"), Beside("Belvara.UI.dll") },
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            WorkingDirectory = Root,
            Environment = { ["HOME"] = Root, ["XDG_CONFIG_HOME"] = null, ["XDG_DATA_HOME"] = null },
        };
        if (project is not null) start.ArgumentList.Add(project);
        // Each start gets a fresh queue captured by the handler, so a restarted process never
        // shares lines with the previous one.
        var lines = _lines = [];
        _process = Process.Start(start)!;
        _process.OutputDataReceived += (_, e) =>
        {
            // Null data marks the end of output; completing the queue makes pending waits return
            // false at once instead of after a minute. Lines not starting with '{' are dropped.
            if (e.Data is null) lines.CompleteAdding();
            else if (e.Data.StartsWith('{')) lines.Add(JObject.Parse(e.Data));
        };
        _process.ErrorDataReceived += (_, e) => Errors.AppendLine(e.Data);
        _process.BeginOutputReadLine();
        _process.BeginErrorReadLine();
        return this;
    }

    public int Stop()
    {
        _process!.StandardInput.Close();
        Assert.True(_process.WaitForExit(60_000));
        // The timed wait fails the test after a minute; the untimed wait then lets the
        // asynchronous output handlers finish, so the drain below sees every line.
        _process.WaitForExit();
        while (_lines.TryTake(out var line)) Events.Add(line);
        return _process.ExitCode;
    }

    public JToken? Call(string call, object? parameter = null)
    {
        var result = Send(call, parameter);
        Assert.True((bool?)result["success"], result.ToString());
        return result["value"];
    }

    public JObject Send(string call, object? parameter = null)
    {
        // Ids start at 1 per instance, so a reply is matched only to its own request.
        var id = ++_id;
        _process!.StandardInput.WriteLine(JsonConvert.SerializeObject(new { id, call, parameter }));
        while (_lines.TryTake(out var line, TimeSpan.FromSeconds(60)))
        {
            if ((int?)line["id"] == id) return line;
            Events.Add(line);
        }

        // Reached after a minute of silence or once output has ended; the message carries the
        // error output so far.
        throw new TimeoutException("No answer to " + call + ": " + Errors);
    }

    public JObject WaitForEvent(Func<JObject, bool> match)
    {
        // Matches are searched in Events first, so an event already collected by Send is found and
        // never consumed.
        while (!Events.Any(match))
        {
            Assert.True(_lines.TryTake(out var line, TimeSpan.FromSeconds(60)), "No such event");
            Events.Add(line);
        }

        return Events.First(match);
    }

    public void Dispose()
    {
        if (_process is { HasExited: false }) Stop();
        _process?.Dispose();
        Directory.Delete(Root, true);
    }

    private static string Beside(string file) => Path.Join(AppContext.BaseDirectory, file);
}
