/*
 * Path helpers for IFileNode built on System.IO.Path: they resolve paths against the node's own
 * directory and compare paths exactly.
 */
using Belvara.Data.Api.Models;

namespace Belvara.Data.Api.Extensions;

public static class FileNodeExtensions
{
    public static string GetDirectoryName(this IFileNode node)
    {
        // Path.GetDirectoryName returns null for a root path such as "/", and that null becomes an
        // exception here.
        return Path.GetDirectoryName(node.Path) ?? throw new InvalidOperationException($"couldn't get directory name for file name {node.Path}");
    }

    public static string GetFileName(this IFileNode node)
    {
        return Path.GetFileName(node.Path) ?? throw new InvalidOperationException($"couldn't get file name for path {node.Path}");
    }

    public static string GetFileNameWithoutExtension(this IFileNode node)
    {
        return Path.GetFileNameWithoutExtension(node.Path) ?? throw new InvalidOperationException($"couldn't get file name for path {node.Path}");
    }

    public static string ToAbsPath(this IFileNode node, string relPath)
    {
        // A rooted path comes back unchanged. Any other path is joined onto the node's directory
        // and normalized, so node /p/ops/a.json with ../certs/c.pem gives /p/certs/c.pem.
        return Path.IsPathRooted(relPath) ? relPath : Path.GetFullPath(Path.Join(node.GetDirectoryName(), relPath));
    }

    public static string ToRelPath(this IFileNode node, string absPath)
    {
        // Inverse of ToAbsPath: node /p/ops/a.json with /p/certs/c.pem gives ../certs/c.pem.
        return Path.GetRelativePath(node.GetDirectoryName(), absPath);
    }

    public static void SetPath(this IFileNode node, string path)
    {
        // Keeps Name in step with Path, so /p/ops/a.json sets Name to a.
        node.Path = path;
        node.Name = Path.GetFileNameWithoutExtension(path);
    }

    public static bool EqualsPath(this IFileNode node, string path)
    {
        // Ordinal comparison with no normalization, so paths that differ only in case or
        // separators count as different.
        return node.Path.Equals(path, StringComparison.Ordinal);
    }

    public static T? FirstOrDefaultByPath<T>(this IEnumerable<T> enumerable, string path) where T : IFileNode
    {
        return enumerable.FirstOrDefault(e => e.EqualsPath(path));
    }
}
