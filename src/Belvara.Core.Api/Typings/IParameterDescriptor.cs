/*
 * Describes a parameter; unless an implementation supplies them, nullability is Unknown and
 * documentation is null.
 */
using System.Reflection;

namespace Belvara.Core.Api.Typings;

public interface IParameterDescriptor
{
    string Name { get; }

    NullabilityState Nullability => NullabilityState.Unknown;

    string? GetDocumentation() => null;

    ITypeDescriptor GetParameterType();
}
