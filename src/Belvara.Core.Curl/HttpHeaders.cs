/*
 * Stores request headers as case-insensitive names mapped to lists of values, built from raw
 * "Name: value" strings. The indexer reads the first value for a name or replaces all its values.
 * ContentType and Accept parse their header on first read and cache the result. Format writes the
 * headers back out as lines.
 */
using System.Net.Http.Headers;

namespace Belvara.Core.Curl;

public class HttpHeaders
{
    private readonly Dictionary<string, IReadOnlyCollection<string>> _byName;
    private readonly Dictionary<string, object?> _parsedValues = new(StringComparer.OrdinalIgnoreCase);

    public HttpHeaders() : this([])
    {
    }

    public HttpHeaders(IEnumerable<string> rawHeaders)
    {
        // Each raw header splits at its first ':' so values may contain colons, and strings
        // without one are dropped. Values are trimmed but names are not, and repeats group under
        // the first spelling seen: "Accept: a" and "accept: b" give Accept → [a, b].
        _byName = rawHeaders
            .Select(x => x.Split(':', 2))
            .Where(x => x.Length == 2)
            .GroupBy(x => x[0], x => x[1].Trim(), StringComparer.OrdinalIgnoreCase)
            .ToDictionary(x => x.Key, x => (IReadOnlyCollection<string>)x.ToList(), StringComparer.OrdinalIgnoreCase);
    }

    public IReadOnlyDictionary<string, IReadOnlyCollection<string>> ByName => _byName;

    public string? this[string name]
    {
        get => ByName[name].FirstOrDefault();
        set => Set(name, value);
    }

    public MediaTypeHeaderValue? ContentType
    {
        get => GetParsedValue<MediaTypeHeaderValue>("Content-Type", MediaTypeHeaderValue.TryParse);
        set => SetParsed("Content-Type", value);
    }

    public MediaTypeHeaderValue? Accept
    {
        get => GetParsedValue<MediaTypeHeaderValue>("Accept", MediaTypeHeaderValue.TryParse);
        set => SetParsed("Accept", value);
    }

    public override string ToString() => string.Join(Environment.NewLine, Format());

    internal IEnumerable<string> Format()
    {
        foreach (var (name, values) in _byName)
        {
            foreach (var value in values)
            {
                yield return $"{name}: {value}";
            }
        }
    }

    private void Set(string name, string? value)
    {
        if (value is null)
        {
            _byName.Remove(name);
            return;
        }

        // Replaces every existing value with the single new one; null removes the header.
        _byName[name] = [value];
    }

    private void SetParsed<T>(string name, T? value)
    {
        Set(name, value?.ToString());
        _parsedValues[name] = value;
    }

    private T? GetParsedValue<T>(string headerName, HeaderTryParse<T> parser)
    {
        // Cached results, including null for missing or unparsable headers, are returned without
        // parsing again.
        if (_parsedValues.TryGetValue(headerName, out var value))
        {
            return (T?)value;
        }

        // Only the first value is parsed.
        if (ByName.TryGetValue(headerName, out var headerValues) &&
            headerValues.FirstOrDefault() is { } firstHeaderValue &&
            parser(firstHeaderValue, out var parsedValue))
        {
            _parsedValues[headerName] = parsedValue;
            return parsedValue;
        }

        _parsedValues[headerName] = null;
        return default;
    }

    private delegate bool HeaderTryParse<T>(string input, out T? value);
}
