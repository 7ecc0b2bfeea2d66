/*
 * Marks a property as a named command option, with its description.
 */
namespace Belvara.CliGenerator.Abstractions;

[AttributeUsage(AttributeTargets.Property)]
public class OptionAttribute(string name, string description) : Attribute
{
    public string Name { get; } = name;
    public string Description { get; } = description;
}
