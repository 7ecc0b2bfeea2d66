/*
 * Appends (1), (2) and so on until the name is unused: Report, with Report and Report (1) taken,
 * yields Report (2).
 */
namespace Belvara.Core.Utils;

public static class UniqueNameGenerator
{
    public static string GenerateUniqueName(string name, HashSet<string> existingNames)
    {
        var unique = name;
        var counter = 1;

        while (existingNames.Contains(unique))
        {
            unique = $"{name} ({counter})";
            counter++;
        }

        return unique;
    }
}
