/*
 * Converts paths between a stored form that uses '/' and the platform separator, and splits a path
 * below a root into its directory steps.
 */
using System.Diagnostics.CodeAnalysis;

namespace Belvara.Common.Utils;

public static class PathUtils
{
    private const char StoredSeparator = '/';

    [return: NotNullIfNotNull(nameof(path))]
    public static string? ConvertToOsSpecificPathSeparators(string? path)
        => path?.Replace(StoredSeparator, Path.DirectorySeparatorChar);

    public static IEnumerable<string> ConvertToOsSpecificPathSeparators(IEnumerable<string> paths)
        => paths.Select(p => ConvertToOsSpecificPathSeparators(p));

    [return: NotNullIfNotNull(nameof(path))]
    public static string? NormalizePathSeparators(this string? path, bool isDirectory = false)
    {
        var normalized = path?.Replace('\\', StoredSeparator);
        // Directory paths lose trailing slashes unless the path is a single character, so "a\b\"
        // becomes "a/b" while "/" stays.
        return isDirectory && normalized?.Length > 1 ? normalized.TrimEnd(StoredSeparator) : normalized;
    }

    public static IEnumerable<string> NormalizePathSeparators(List<string> paths)
        => paths.Select(p => NormalizePathSeparators(p));

    public static string EnsureTrailingSeparator(string path)
        => path.EndsWith(Path.DirectorySeparatorChar) ? path : path + Path.DirectorySeparatorChar;

    /// <summary>
    /// Throws instead of returning null, which GetDirectoryName does for a root path.
    /// </summary>
    public static string GetDirectoryNameOrThrow(string path)
        => Path.GetDirectoryName(path) ?? throw new ArgumentException($"The path {path} has no directory", nameof(path));

    public static IEnumerable<string> GetDirectoryPathSegments(string path, string root)
    {
        // Each yielded path extends the previous one: root "/r" and path "/r/a/b" give "/r/a" and
        // then "/r/a/b".
        var current = root;
        foreach (var name in GetDirectoryPathSegmentNames(path, root))
        {
            current = Path.Join(current, name);
            yield return current;
        }
    }

    public static IEnumerable<string> GetDirectoryPathSegmentNames(string path, string root)
    {
        var relativePath = Path.GetRelativePath(root, path);
        // GetRelativePath returns "." when the path equals the root, and without this check that
        // "." would be yielded as a segment.
        if (relativePath == ".")
        {
            return [];
        }

        return relativePath.Split(Path.DirectorySeparatorChar, StringSplitOptions.RemoveEmptyEntries);
    }
}
