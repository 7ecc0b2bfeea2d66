/*
 * Turns a grpcurl command line into a GrpCurlOptions object. Parse splits the text with bash-style
 * quoting, takes the last two arguments as endpoint and method, and walks the rest. Each
 * dash-prefixed argument is paired with a following non-dash argument as its value. ParseOption
 * maps recognised names case-insensitively onto the options; unknown names are ignored.
 */
namespace Belvara.Grpc.Core.TextImporter.GrpCurl;

using System;
using System.Collections.Generic;
using System.Linq;
using Belvara.Common.Extensions;
using Belvara.Core.Curl;

internal class GrpCurlParser
{
    public static readonly GrpCurlParser Instance = new();

    internal const string CommandName = "grpcurl";

    private const string OptionPrefix = "-";
    private const char HeaderNameValueSeparator = ':';

    private const string UserAgentHeaderName = "User-Agent";

    private GrpCurlParser() {}

    public GrpCurlOptions Parse(string command)
    {
        var options = new GrpCurlOptions();

        var args = BashArgsParser.ParseArguments(command, true).ToList();

        // Everything but the last two arguments is an option candidate; the leading "grpcurl" word
        // has no dash and is skipped. Fewer than two arguments makes the index-from-end reads
        // below throw.
        var argumentQueue = new Queue<string>(args.SkipLast(2));

        options.Endpoint = args[^2];
        options.Method = args[^1];

        // parse options: -force -use-reflection -d '{"dataset_id": "40392991"}' --header "x-a:test:123" -H "x-a:test:124" -H token
        var optionArgs = argumentQueue.DequeueAll();

        foreach (var optionArg in optionArgs)
        {
            if (!optionArg.StartsWith(OptionPrefix, StringComparison.Ordinal))
            {
                continue;
            }

            // A value is taken only when the next queued item has no dash: in "-plaintext -d x",
            // -plaintext gets null and -d gets "x".
            var optionValue = argumentQueue.TryPeek(out var next) && !next.StartsWith(OptionPrefix, StringComparison.Ordinal) ? argumentQueue.Dequeue() : null;

            this.ParseOption(optionArg[OptionPrefix.Length..], optionValue, options);
        }

        return options;
    }

    private void ParseOption(string optionName, string? value, GrpCurlOptions options)
    {
        switch (optionName.ToUpperInvariant())
        {
            // Splits at the first colon only: "x-a:test:123" gives name "x-a" and value
            // "test:123", both trimmed.
            case "H" or "RPC-HEADER" when value != null:
                var (headerName, headerValue) = value.SplitAtFirst(HeaderNameValueSeparator);
                options.Headers.Add((headerName.Trim(), headerValue.Trim()));
                break;

            case "USER-AGENT" when value != null:
                options.Headers.Add((UserAgentHeaderName, value));
                break;

            case "D" when value != null:
                options.Data = value;
                break;

            case "FORMAT" when value != null:
                options.Format = value;
                break;

            case "INSECURE":
                options.Insecure = ParseBoolSwitch(value);
                break;

            case "PLAINTEXT":
                options.PlainText = ParseBoolSwitch(value);
                break;

            // A value that is not an integer matches no case, so the option is dropped silently.
            case "MAX-MSG-SZ" when int.TryParse(value, out var maxMsgSz):
                options.MaxMessageSize = maxMsgSz;
                break;

            case "MAX-TIME":
                // Fractional seconds are kept, e.g. "2.5"; an unparsable value leaves the option
                // unset.
                if (double.TryParse(value, out var maxTimeInSeconds))
                {
                    options.MaxTimeInSeconds = maxTimeInSeconds;
                }

                break;
        }
    }

    /// <summary>
    /// A bare switch (null) means true, "false" means false, and any text bool.TryParse rejects,
    /// such as "yes", also counts as true.
    /// </summary>
    private bool ParseBoolSwitch(string? value)
    {
        if (value is null)
        {
            return true;
        }

        return !bool.TryParse(value, out var parsed) || parsed;
    }
}
