/*
 * Application-wide settings with defaults, plus static descriptors for the settings that can be
 * given as options. Options lists descriptors for ScriptingTimeout, RestMaxResponseSize and
 * DisableTelemetry. CliOptions keeps only the descriptors marked relevant for all CLI commands.
 * Three flags take their initial values from the mutable BelvaraConfigDefaults statics, so they
 * reflect those statics at the moment an instance is created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belvara.Data.Api.Models;

namespace Belvara.Data.Models;

public class BelvaraConfig : IBelvaraConfig
{
    /// <summary>
    /// Uses nameof so the descriptor name stays equal to the property name. It is declared before
    /// Options because static initializers run in textual order; placed after Options, it would
    /// still be null when the collection is built.
    /// </summary>
    public static readonly IBelvaraConfigOption<int> ScriptTimeoutOptions = new BelvaraConfigOption<int>(nameof(ScriptingTimeout), DefaultScriptingTimeoutSeconds, "Timeout of operation scripts in seconds", isRelevantForAllCliCommands: false);
    public static readonly IReadOnlyCollection<IBelvaraConfigOption> Options = [
        ScriptTimeoutOptions,
        new BelvaraConfigOption<long>(nameof(RestMaxResponseSize), DefaultRestMaxResponseSize, "REST max response size in bytes", isRelevantForAllCliCommands: false),
        new BelvaraConfigOption<bool>(nameof(DisableTelemetry), false, "Disable telemetry", isRelevantForAllCliCommands: true),
    ];

    /// <summary>
    /// Evaluated once during static initialization, after Options. Only the DisableTelemetry
    /// descriptor passes true, so this list has one entry.
    /// </summary>
    public static readonly IReadOnlyCollection<IBelvaraConfigOption> CliOptions = Options.Where(x => x.IsRelevantForAllCliCommands).ToList();

    /// <summary>
    /// 10_485_760 bytes is 10 × 1024 × 1024, which is 10 MiB.
    /// </summary>
    public const long DefaultRestMaxResponseSize = 10_485_760;
    public const int DefaultScriptingTimeoutSeconds = 20;
    /// <summary>
    /// These three history limits have no option descriptors. They change only through the settable
    /// properties below.
    /// </summary>
    private const int DefaultMaxHistoryEntries = 10_000;
    private const int DefaultMaxHistoryEntriesPerProject = 1_000;
    private const int DefaultMaxHistoryEntriesPerOperation = 10;

    private static readonly Uri DefaultUserMessagesUrl = new("https://app-host.example/user-messages/user-messages.json");

    public bool DisableAutoUpdates { get; set; } = false;
    /// <summary>
    /// These defaults are read from BelvaraConfigDefaults when an instance is created, so changes to
    /// those statics only affect configs created later.
    /// </summary>
    public bool DisableFileWatchers { get; set; } = BelvaraConfigDefaults.DisableFileWatchers;

    /// <summary>
    /// Timeout in seconds, as the option description states. The default is 20.
    /// </summary>
    public int ScriptingTimeout { get; set; } = DefaultScriptingTimeoutSeconds;
    public long RestMaxResponseSize { get; set; } = DefaultRestMaxResponseSize;

    public bool DisableTelemetry { get; set; } = BelvaraConfigDefaults.DisableTelemetry;

    public bool DisableBackgroundJobs { get; set; } = BelvaraConfigDefaults.DisableBackgroundJobs;

    public int MaxHistoryEntries { get; set; } = DefaultMaxHistoryEntries;

    public int MaxHistoryEntriesPerProject { get; set; } = DefaultMaxHistoryEntriesPerProject;

    public int MaxHistoryEntriesPerOperation { get; set; } = DefaultMaxHistoryEntriesPerOperation;

    public Uri UserMessagesUrl { get; set; } = DefaultUserMessagesUrl;
}
