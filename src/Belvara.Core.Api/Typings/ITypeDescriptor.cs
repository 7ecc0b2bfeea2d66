namespace Belvara.Core.Api.Typings;

/// <summary>
/// Type shape used for script typings. ClrType and TypeScriptType stay null when no direct mapping
/// exists.
/// </summary>
public interface ITypeDescriptor
{
    string FullName { get; }
    string Name { get; }

    bool IsArray { get; }
    bool IsList { get; }
    bool IsEnumerated { get; }

    Type? ClrType => null;
    string? TypeScriptType => null;

    string? GetDocumentation() => null;

    IEnumerable<IMethodDescriptor> GetMethods() => Enumerable.Empty<IMethodDescriptor>();
    IMethodDescriptor? GetMethod(string methodName) => null;
    /// <summary>
    /// Must return an empty sequence, not null, when there are no properties.
    /// </summary>
    IEnumerable<IPropertyDescriptor> GetProperties();
    ITypeDescriptor? GetEnumeratedType() => null;
    /// <summary>
    /// The <see cref="IEnumerable{T}"/> of types in the order they are used in a tuple type.
    /// </summary>
    IEnumerable<ITypeDescriptor>? GetTupleTypes() => null;
}
