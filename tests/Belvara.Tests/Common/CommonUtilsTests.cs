/*
 * Unit tests for shared helpers: deep JSON merging, conversion between stored and OS path
 * separators, listing directory segments below a root, Server-Timing header parsing, and
 * HashBuilder. The private Json helper turns literals into root elements for the merger. Hash
 * splits a pipe-delimited string into parts and appends each one to a fresh builder. This lets
 * tests compare inputs that have the same characters but are split differently. No state is shared
 * between tests.
 */
using System.Text.Json;
using Belvara.Common.Cryptography;
using Belvara.Common.ServerTiming;
using Belvara.Common.Utils;
using Xunit;

namespace Belvara.Tests.Common;

public class CommonUtilsTests
{
    [Fact]
    public void JsonMergerMergesDeepAndLaterWins()
    {
        // The three documents merge in order. Objects merge key by key: o keeps x from the first
        // document, y from the second and z from the third. Arrays and values of another kind are
        // replaced whole, so arr becomes [3] rather than [1,2,3], and the string s becomes an
        // object.
        var merged = JsonMerger.Merge(
            Json("""{"a": 1, "o": {"x": 1, "y": 1}, "arr": [1, 2], "s": "base"}"""),
            Json("""{"o": {"y": 2, "z": 2}, "arr": [3], "s": {"now": "object"}}"""),
            Json("""{"o": {"z": 3}, "b": true}"""));

        // Keys from the base keep their place, and keys first seen in a later document, such as b,
        // are appended at the end.
        Assert.Equal(
            """{"a":1,"o":{"x":1,"y":2,"z":3},"arr":[3],"s":{"now":"object"},"b":true}""",
            JsonSerializer.Serialize(merged));
    }

    [Fact]
    public void JsonMergerKeepsBaseWhenOverrideIsMissing()
    {
        // default(JsonElement) has ValueKind Undefined and is treated as "no override", so the
        // base comes back unchanged.
        var merged = JsonMerger.Merge(Json("""{"a": 1}"""), default);

        Assert.Equal("""{"a":1}""", JsonSerializer.Serialize(merged));
    }

    [Fact]
    public void PathUtilsConvertsBetweenStoredAndOsSeparators()
    {
        // Expected values are built from the running OS separator, so the same assertions hold on
        // Windows and Unix.
        var sep = Path.DirectorySeparatorChar;

        Assert.Equal("a/b/c.krop", PathUtils.NormalizePathSeparators(@"a\b\c.krop"));
        // Passing true also drops a trailing separator, so a\b\ becomes a/b.
        Assert.Equal("a/b", PathUtils.NormalizePathSeparators(@"a\b\", true));
        Assert.Equal($"a{sep}b{sep}c.krop", PathUtils.ConvertToOsSpecificPathSeparators("a/b/c.krop"));
        Assert.Equal([$"x{sep}y", "z"], PathUtils.ConvertToOsSpecificPathSeparators(["x/y", "z"]));
        // The cast selects the single-string overload, which passes null through instead of
        // throwing.
        Assert.Null(PathUtils.ConvertToOsSpecificPathSeparators((string?)null));
        Assert.Equal($"a{sep}b{sep}", PathUtils.EnsureTrailingSeparator($"a{sep}b"));
    }

    [Fact]
    public void PathUtilsListsDirectorySegmentsBelowRoot()
    {
        // No directories are created, so the segment methods are checked on the path strings
        // alone.
        var root = Path.Join(Path.GetTempPath(), "project");
        var path = Path.Join(root, "a", "b");

        // Names cover only the levels below root, innermost last. GetDirectoryPathSegments returns
        // the full path of each of those levels, outermost first.
        Assert.Equal(["a", "b"], PathUtils.GetDirectoryPathSegmentNames(path, root));
        Assert.Equal([Path.Join(root, "a"), path], PathUtils.GetDirectoryPathSegments(path, root));
        // A path equal to the root has no segments below it.
        Assert.Empty(PathUtils.GetDirectoryPathSegmentNames(root, root));
    }

    [Fact]
    public void ServerTimingHeaderParsesMetrics()
    {
        // Within one header value, commas separate metrics except inside a quoted desc, so "App,
        // main" stays one description. desc may also be unquoted, as with hit. dur is parsed as a
        // number, and a bare name such as missedCache gives a metric with null duration and null
        // description.
        var metrics = new[] { "db;dur=53, app;dur=47.2;desc=\"App, main\"", "cache;desc=hit,missedCache" }
            .SelectMany(ServerTimingHeader.Parse)
            .ToList();

        Assert.Equal(
            [
                new ServerTimingMetric("db", 53, null),
                new ServerTimingMetric("app", 47.2, "App, main"),
                new ServerTimingMetric("cache", null, "hit"),
                new ServerTimingMetric("missedCache", null, null),
            ],
            metrics);
    }

    /// <summary>
    /// "ab|c" and "a|bc" contain the same characters but split into different parts, and "" (one
    /// empty part) differs from null (one null part). The builder must keep both pairs apart.
    /// </summary>
    [Theory]
    [InlineData("a", "a", true)]
    [InlineData("a", "b", false)]
    [InlineData("ab|c", "a|bc", false)]
    [InlineData("", null, false)]
    public void HashBuilderIsStableAndTellsInputsApart(string? first, string? second, bool same)
    {
        Assert.Equal(same, Hash(first) == Hash(second));
    }

    [Fact]
    public void HashBuilderResetsAfterBuild()
    {
        using var builder = new HashBuilder();
        var id = Guid.NewGuid();
        builder.Append(id);
        var first = builder.BuildAndReset();
        // Appending the same Guid as a nullable must hash like the plain Guid. The second hash
        // covers only this append, which shows that BuildAndReset cleared the earlier one.
        builder.Append((Guid?)id);

        Assert.Equal(first, builder.BuildAndReset());
        // The built hash string has a fixed length of 64 characters.
        Assert.Equal(64, first.Length);
    }

    private static string Hash(string? parts)
    {
        using var builder = new HashBuilder();
        // A null input becomes a one-element array holding null, so Append still runs once, with
        // null, rather than not at all.
        foreach (var part in parts?.Split('|') ?? [null!])
        {
            builder.Append(part);
        }

        return builder.BuildAndReset();
    }

    private static JsonElement Json(string json) => JsonDocument.Parse(json).RootElement;
}
