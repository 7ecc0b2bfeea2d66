/*
 * Declares a class as a command, with its name, description, project requirement and usage
 * example. The requirement defaults to None and the example to an empty string.
 */
namespace Belvara.CliGenerator.Abstractions;

[AttributeUsage(AttributeTargets.Class)]
public class CommandAttribute(
    string name,
    string description,
    BelvaraProjectRequirement projectRequirement = BelvaraProjectRequirement.None,
    string example = "") : Attribute
{
    public string Name { get; } = name;
    public string Description { get; } = description;
    public BelvaraProjectRequirement ProjectRequirement { get; } = projectRequirement;
    public string Example { get; } = example;
}
