using System.Text.RegularExpressions;

namespace Belvara.Core.Scripting.ModuleResolver;

/// <summary>
/// Finds module specifiers in script or declaration text with a regex rather than a parser.
/// </summary>
internal static class ScriptImportResolver
{
    /// <summary>
    /// Group 1 is the quoted specifier after "from" in an import or export; group 2 is the path of
    /// a triple-slash reference directive. Imports without "from", such as bare side-effect
    /// imports, are not matched. Named bindings in braces may span lines.
    /// </summary>
    private static readonly Regex ImportRegex = new(
        @"(?:(?:(?:import)|(?:export))(?:[^{\n]|\{[^}]*\})*?from\s+[""']([^""']+)[""'])|(?:\/+\s+<reference\s+path=[""']([^""']+)[""']\s+\/>)",
        RegexOptions.Compiled);

    /// <summary>
    /// Distinct keeps the order of first appearance, so callers resolve each specifier once per
    /// text.
    /// </summary>
    public static IEnumerable<string> FindImports(string s) => FindAllImports(s).Distinct();

    private static IEnumerable<string> FindAllImports(string s)
    {
        MatchCollection matches = ImportRegex.Matches(s);

        foreach (Match match in matches)
        {
            if (!string.IsNullOrWhiteSpace(match.Groups[1].Value))
            {
                yield return match.Groups[1].Value;
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(match.Groups[2].Value))
                {
                    yield return match.Groups[2].Value;
                }
            }
        }
    }
}
