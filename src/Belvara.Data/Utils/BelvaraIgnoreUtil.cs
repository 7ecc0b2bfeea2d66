/*
 * Decides whether a path should be skipped. It matches any path with a "/" or "\" directly
 * followed by a dot. For example, "a/.git/x" and "a\.hidden" match, while ".git" alone does not.
 */
using System.Text.RegularExpressions;

namespace Belvara.Data.Utils;

public static class BelvaraIgnoreUtil
{
    private static readonly Regex ExcludeNodesPattern = new(@"[\/\\]\.");

    public static bool ShouldIgnore(string path)
    {
        return ExcludeNodesPattern.IsMatch(path);
    }
}
