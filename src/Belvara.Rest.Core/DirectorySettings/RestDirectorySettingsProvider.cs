/*
 * Combines the REST settings stored on nested directories, then applies the result to an
 * operation. Merge folds an ordered sequence of directory settings into one object, and
 * ApplyDirectorySettings fills the operation's details from that merged object. Both methods use
 * Combine for the key/value lists and the ?? and ??= operators for single values, so an unset
 * value never erases a set one.
 */
using Belvara.Core.Api.DirectorySettings;
using Belvara.Data.Api.Models;
using Belvara.Rest.Data.Models;

namespace Belvara.Rest.Core.DirectorySettings;

/// <summary>
/// Settings are merged from parent to child: a later value wins, and headers and query parameters
/// add up unless a directory ignores the inherited ones.
/// </summary>
public class RestDirectorySettingsProvider : IDirectorySettingsProvider<RestDirectorySettings, RestOperationDetail, RestRequest>
{
    public string InvokerName => "rest";

    /// <summary>
    /// Returns a new object on every call, never null, and empty input gives settings with nothing
    /// set. For example, parent Headers [A] and child Headers [B] give [A, B]. If the child ignores
    /// inherited headers the result is [B], or null when the child has no headers.
    /// </summary>
    public RestDirectorySettings? Merge(IEnumerable<RestDirectorySettings> options)
    {
        var merged = new RestDirectorySettings();
        foreach (var settings in options)
        {
            merged.Endpoint = settings.Endpoint ?? merged.Endpoint;
            merged.Headers = Combine(merged.Headers, settings.Headers, settings.InheritedHeadersIgnored);
            merged.QueryParams = Combine(merged.QueryParams, settings.QueryParams, settings.InheritedQueryParamsIgnored);
            // The arguments are swapped here: the child's path parameters come before those
            // gathered so far. The flag is fixed to false, so inherited path parameters are never
            // dropped.
            merged.PathParams = Combine(settings.PathParams, merged.PathParams, false);
            merged.DisableServerCertificateValidation = settings.DisableServerCertificateValidation ?? merged.DisableServerCertificateValidation;
            merged.DisableAutoRedirect = settings.DisableAutoRedirect ?? merged.DisableAutoRedirect;
            merged.VersionPolicy = settings.VersionPolicy ?? merged.VersionPolicy;
            merged.Version = settings.Version ?? merged.Version;
        }

        return merged;
    }

    /// <summary>
    /// Inherited headers and query parameters go before the operation's own; inherited path
    /// parameters go after, so the operation's own value replaces a placeholder first.
    /// </summary>
    public void ApplyDirectorySettings(IOperationWithDetail<RestOperationDetail, RestRequest> operation, RestDirectorySettings mergedDirectoryOptions)
    {
        var details = operation.Details;
        // An empty endpoint counts as unset, just like null.
        if (string.IsNullOrEmpty(details.Endpoint))
        {
            details.Endpoint = mergedDirectoryOptions.Endpoint;
        }

        details.Headers = Combine(mergedDirectoryOptions.Headers, details.Headers, details.InheritedHeadersIgnored);
        details.QueryParams = Combine(mergedDirectoryOptions.QueryParams, details.QueryParams, details.InheritedQueryParamsIgnored);
        details.PathParams = Combine(details.PathParams, mergedDirectoryOptions.PathParams, false);
        details.DisableServerCertificateValidation ??= mergedDirectoryOptions.DisableServerCertificateValidation;
        details.DisableAutoRedirect ??= mergedDirectoryOptions.DisableAutoRedirect;
        details.VersionPolicy ??= mergedDirectoryOptions.VersionPolicy;
        details.Version ??= mergedDirectoryOptions.Version;
    }

    /// <summary>
    /// Returns second itself, not a copy, when first is dropped or null; with firstIgnored true and
    /// second null the result is null. Otherwise it builds a new list holding first's entries
    /// followed by second's.
    /// </summary>
    private static List<RestKeyValueEntry>? Combine(List<RestKeyValueEntry>? first, List<RestKeyValueEntry>? second, bool? firstIgnored)
    {
        if (firstIgnored == true || first == null)
        {
            return second;
        }

        return second == null ? [..first] : [..first, ..second];
    }
}
