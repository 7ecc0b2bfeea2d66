/*
 * Turns an operation's settings into gRPC CallOptions: metadata from its enabled entries plus an
 * optional Authorization entry, a deadline derived from its human-readable timeout, and the
 * options' cancellation token. Invalid binary metadata or an oversized timeout stop the build with
 * a specific exception.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Grpc.Core;
using Belvara.Common.Utils;
using Belvara.Core.Api.Auth;
using Belvara.Grpc.Core.Exceptions;
using Belvara.Grpc.Data.Models;

namespace Belvara.Grpc.Core.Invoker;

public class CallOptionsBuilder
{
    /// <summary>
    /// A timeout longer than this many ticks is rejected before it is added to the current time.
    /// </summary>
    private const long MaxDeadlineTicks = 999999990000000L;

    private const string AuthMetaKey = "Authorization";
    /// <summary>
    /// Entry names that end in "-bin", in any letter case, carry base64 text that is decoded to
    /// bytes; for example "trace-bin" with "AQI=" adds the bytes 0x01 0x02.
    /// </summary>
    private const string BinaryMetadataIndicator = "-bin";

    public CallOptions BuildCallOptions(GrpcInvokerOptions options)
    {
        var metadata = BuildMetadata(options.Operation.Details.Metadata);
        AddAuthToMetadata(metadata, options.AuthState);
        var deadline = ConvertTimeoutToDeadline(options.Operation.Details.Timeout);

        return new CallOptions(headers: metadata, deadline: deadline, cancellationToken: options.CancellationToken);
    }

    /// <summary>
    /// A null list gives empty metadata, disabled entries are skipped, and entries with the same
    /// name are all added in list order.
    /// </summary>
    private Metadata BuildMetadata(List<GrpcMetadataEntry>? metadataEntries)
    {
        Metadata metadata = [];
        if (metadataEntries == null)
        {
            return metadata;
        }

        foreach (var (name, value, disabled) in metadataEntries)
        {
            if (disabled)
            {
                continue;
            }

            if (name.EndsWith(BinaryMetadataIndicator, StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    metadata.Add(name, Convert.FromBase64String(value));
                }
                catch (FormatException)
                {
                    // Text that is not valid base64 is reported with the offending value rather
                    // than as a bare FormatException.
                    throw new InvalidBinaryMetadataValueException(value);
                }
            }
            else
            {
                metadata.Add(name, value);
            }
        }

        return metadata;
    }

    /// <summary>
    /// An Authorization entry is added only for the ComputedValue auth type, with the state's
    /// prefixed value; a null auth state adds nothing.
    /// </summary>
    private void AddAuthToMetadata(Metadata metadata, IOperationAuthState? authState)
    {
        if (authState is { AuthType: AuthType.ComputedValue })
        {
            metadata.Add(AuthMetaKey, authState.State.PrefixedAuthValue);
        }
    }

    /// <summary>
    /// A null or empty timeout means no deadline; otherwise the deadline is the current UTC time
    /// plus the parsed duration, so the countdown starts when the options are built.
    /// </summary>
    private DateTime? ConvertTimeoutToDeadline(string? timeout)
    {
        if (string.IsNullOrEmpty(timeout))
        {
            return null;
        }

        var duration = TimeSpanUtil.ParseHumanReadableDuration(timeout);
        if (duration.Ticks > MaxDeadlineTicks)
        {
            throw new TimeoutTooBigException(timeout);
        }

        return DateTime.UtcNow.Add(duration);
    }
}
