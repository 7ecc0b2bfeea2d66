/*
 * Marks a property as a command argument, with its arity and description.
 */
namespace Belvara.CliGenerator.Abstractions;

[AttributeUsage(AttributeTargets.Property)]
public class ArgumentAttribute(ArgumentArity arity) : Attribute
{
    public ArgumentArity Arity { get; } = arity;
    public string Description { get; set; } = string.Empty;
}
