/*
 * Process-wide registry of documentation texts, filled by AddType, AddProperty and AddMethod with
 * precomputed names and read back through reflection members. Each lookup rebuilds the same string
 * key from reflection, so a text is found only when the key given at registration matches exactly.
 * A later add for the same key replaces the earlier text.
 */
using System.Collections.Concurrent;
using System.Reflection;

namespace Belvara.Common.XmlDocs;

public static class XmlDocsStore
{
    private static readonly ConcurrentDictionary<string, string> Types = new();
    private static readonly ConcurrentDictionary<string, string> Properties = new();
    private static readonly ConcurrentDictionary<string, MethodXmlDocs> Methods = new();

    public static void AddType(string typeFullName, string summary) => Types[typeFullName] = summary;

    public static void AddProperty(string propertyFullName, string summary) => Properties[propertyFullName] = summary;

    /// <summary>
    /// A null parameter list counts as no parameters, which gives a key ending in "()".
    /// </summary>
    public static void AddMethod(XmlDocsMethodDescriptor descriptor, MethodXmlDocs docs)
        => Methods[MethodKey(descriptor.Type, descriptor.Method, descriptor.ParamTypes ?? [])] = docs;

    public static string? GetXmlDocSummary(MemberInfo member)
    {
        return member switch
        {
            Type type => Types.GetValueOrDefault(TypeKey(type)),
            PropertyInfo property => Properties.GetValueOrDefault(TypeKey(property.DeclaringType!) + "." + property.Name),
            MethodInfo method => GetMethodDocs(method)?.Summary,
            _ => null,
        };
    }

    public static string? GetXmlDocReturn(MethodInfo method) => GetMethodDocs(method)?.Returns;

    public static string? GetXmlDoc(ParameterInfo parameter)
    {
        if (parameter.Member is not MethodInfo method || parameter.Name == null)
        {
            return null;
        }

        return GetMethodDocs(method)?.Parameters?.GetValueOrDefault(parameter.Name);
    }

    private static MethodXmlDocs? GetMethodDocs(MethodInfo method)
        => Methods.GetValueOrDefault(MethodKey(TypeKey(method.DeclaringType!), method.Name, method.GetParameters().Select(p => ParameterTypeKey(p.ParameterType))));

    private static string MethodKey(string type, string method, IEnumerable<string> paramTypes)
        => type + "." + method + "(" + string.Join("|", paramTypes) + ")";

    /// <summary>
    /// Nested type names use '.' instead of '+', and constructed generic types use their
    /// definition, such as "Ns.Box`1".
    /// </summary>
    private static string TypeKey(Type type)
        => (type.IsGenericType ? type.GetGenericTypeDefinition() : type).FullName!.Replace('+', '.');

    private static string ParameterTypeKey(Type type)
    {
        if (!type.IsGenericType || type.IsGenericTypeDefinition)
        {
            // Generic parameters such as T have no FullName and fall back to their bare name.
            return (type.FullName ?? type.Name).Replace('+', '.');
        }

        var definitionName = TypeKey(type);
        // Constructed parameter types drop the arity and list their arguments in braces, so
        // List<int> becomes "System.Collections.Generic.List{System.Int32}".
        var name = definitionName[..definitionName.IndexOf('`')];
        return name + "{" + string.Join(",", type.GetGenericArguments().Select(ParameterTypeKey)) + "}";
    }
}
