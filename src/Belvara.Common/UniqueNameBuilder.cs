/*
 * Hands out names unique per instance by appending a counter to repeats, so a second "id" becomes
 * "id1".
 */
namespace Belvara.Common;

public class UniqueNameBuilder
{
    private readonly HashSet<string> _names = [];

    public string New(string name)
    {
        var unique = name;
        var counter = 1;

        while (!_names.Add(unique))
        {
            unique = $"{name}{counter}";
            counter++;
        }

        return unique;
    }
}
