/*
 * Describes a property with its read and write access and its type; nullability is Unknown and
 * documentation null unless overridden.
 */
using System.Reflection;

namespace Belvara.Core.Api.Typings;

public interface IPropertyDescriptor
{
    string Name { get; }
    bool CanRead { get; }
    bool CanWrite { get; }

    NullabilityState Nullability => NullabilityState.Unknown;

    string? GetDocumentation() => null;

    ITypeDescriptor GetPropertyType();
}
