/*
 * Describes a CLR type through reflection, covering the public instance properties and methods
 * declared on the type itself. Nullable value types are unwrapped, so int? is described as int.
 * Arrays and generic collections from System.Collections namespaces count as enumerated, and the
 * constructor eagerly builds a nested descriptor for their element type. Members that use Type or
 * System.Reflection types are left out, and a PropertyDescriptorOverrideAttribute on a property
 * can replace its descriptor.
 */
using System.Reflection;
using Belvara.Common.Extensions;
using Belvara.Common.XmlDocs;

namespace Belvara.Core.Api.Typings;

public class ReflectionTypeDescriptor : ITypeDescriptor
{
    /// <summary>
    /// Members that use System.Type, or any type in MethodBase's namespace (System.Reflection), are
    /// hidden from properties and methods.
    /// </summary>
    private static readonly IReadOnlySet<Type> IgnoredTypes = new HashSet<Type>() { typeof(Type) };
    private static readonly IReadOnlySet<string?> IgnoredNamespaces = new HashSet<string?>() { typeof(MethodBase).Namespace };

    private readonly IServiceProvider _serviceProvider;
    private readonly object _state;
    private readonly ReflectionTypeDescriptor? _enumeratedTypeDescriptor;

    public ReflectionTypeDescriptor(Type type, IServiceProvider serviceProvider, object state)
    {
        _serviceProvider = serviceProvider;
        _state = state;
        // The enumeration check below uses the original type and not the unwrapped ClrType.
        ClrType = Nullable.GetUnderlyingType(type) ?? type;

        var enumeratedType = GetEnumeratedClrType(type);
        if (enumeratedType != null)
        {
            // Built eagerly, so int[][] builds a chain of descriptors for int[] and then int. For
            // non-enumerated types the three flags stay false.
            _enumeratedTypeDescriptor = new ReflectionTypeDescriptor(enumeratedType, serviceProvider, state);
            IsEnumerated = true;
            IsArray = type.IsArray;
            IsList = IsListType(type);
        }
    }

    public Type ClrType { get; }
    public string FullName => ClrType.FullName ?? Name;
    public string Name => ClrType.Name;

    public bool IsArray { get; }
    public bool IsList { get; }
    public bool IsEnumerated { get; }

    public string? GetDocumentation() => XmlDocsStore.GetXmlDocSummary(ClrType);

    public IEnumerable<IPropertyDescriptor> GetProperties()
    {
        // DeclaredOnly leaves out inherited members, and the IsSpecialName filter drops
        // compiler-generated members.
        return ClrType
            .GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
            .Where(p => !p.IsSpecialName && !IsTypeIgnored(p.PropertyType))
            .Select(CreatePropertyDescriptor);
    }

    private IPropertyDescriptor CreatePropertyDescriptor(PropertyInfo p)
    {
        return p.GetCustomAttribute<PropertyDescriptorOverrideAttribute>()?.GetPropertyDescriptor(_serviceProvider, _state, p) ?? new ReflectionPropertyDescriptor(_serviceProvider, _state, p);
    }

    public IEnumerable<IMethodDescriptor> GetMethods()
    {
        return ClrType
            .GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
            .Where(m => !m.IsSpecialName && !IsTypeIgnored(m.ReturnType) && m.GetParameters().All(p => !IsTypeIgnored(p.ParameterType)))
            .Select(p => new ReflectionMethodDescriptor(p, _serviceProvider, _state));
    }

    public IMethodDescriptor? GetMethod(string methodName)
    {
        try
        {
            // GetMethod throws when several overloads share the name. That case is caught and
            // returns null, the same as when no method is found.
            var method = ClrType.GetMethod(methodName);
            return method != null ? new ReflectionMethodDescriptor(method, _serviceProvider, _state) : null;
        }
        catch (Exception)
        {
            return null;
        }
    }

    public ITypeDescriptor? GetEnumeratedType() => _enumeratedTypeDescriptor;

    private Type? GetEnumeratedClrType(Type clrType)
    {
        if (clrType.IsArray)
        {
            return clrType.GetElementType();
        }
        // The namespace check means a string, whose namespace is System, is not treated as a
        // collection of char. A List<int> in System.Collections.Generic is treated as a
        // collection, with int as its element type.
        if ((clrType.Namespace?.StartsWith("System.Collections", StringComparison.Ordinal) ?? false)
            && clrType.TryGetGenericImplementedInterface(typeof(IEnumerable<>), out var implementedInterface))
        {
            var result = implementedInterface.GetGenericArguments().FirstOrDefault();
            if (result != null)
            {
                return result;
            }
        }

        return null;
    }

    private bool IsListType(Type clrType)
    {
        return clrType.TryGetGenericImplementedInterface(typeof(IReadOnlyList<>), out _)
            || clrType.TryGetGenericImplementedInterface(typeof(IList<>), out _);
    }

    /// <summary>
    /// Namespaces are compared exactly, so a type in a sub-namespace of System.Reflection is not
    /// ignored.
    /// </summary>
    private bool IsTypeIgnored(Type t) => IgnoredTypes.Contains(t) || IgnoredNamespaces.Contains(t.Namespace);
}
