/*
 * Describes a method by its name, parameters and return type; the documentation getters return
 * null by default for sources that have none.
 */
namespace Belvara.Core.Api.Typings;

public interface IMethodDescriptor
{
    string Name { get; }

    string? GetDocumentation() => null;
    string? GetReturnDocumentation() => null;

    IEnumerable<IParameterDescriptor> GetParameters();
    ITypeDescriptor GetReturnType();
}
