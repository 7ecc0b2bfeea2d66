using System.Collections.Concurrent;
using System.Reflection;
using System.Text.Json;

namespace Belvara.Common.XmlDocs;

public static class XmlDocsStore
{
    private static readonly ConcurrentDictionary<string, string> Types = new();
    private static readonly ConcurrentDictionary<string, string> Properties = new();
    private static readonly ConcurrentDictionary<XmlDocsMethodDescriptor, MethodXmlDocs> Methods = new();

    public static void AddType(string typeFullName, string summary) => Types[typeFullName] = summary;

    public static void AddProperty(string propertyFullName, string summary) => Properties[propertyFullName] = summary;

    public static void AddMethod(XmlDocsMethodDescriptor descriptor, MethodXmlDocs docs) => Methods[descriptor] = docs;

    public static string? GetXmlDocSummary(MemberInfo member)
    {
        return member switch
        {
            Type type => Types.GetValueOrDefault(TypeKey(type)),
            PropertyInfo property => FindByMemberName(property, name => Properties.GetValueOrDefault(TypeKey(property.DeclaringType!) + "." + name)),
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
    {
        var typeKey = TypeKey(method.DeclaringType!);
        var paramTypes = method.GetParameters().Select(p => ParameterTypeKey(p.ParameterType)).ToArray();
        return FindByMemberName(method, name => Methods.GetValueOrDefault(new XmlDocsMethodDescriptor(typeKey, name, paramTypes)));
    }

    // Script-visible members are registered under their lower camel case name.
    private static T? FindByMemberName<T>(MemberInfo member, Func<string, T?> lookup)
        => lookup(member.Name) ?? lookup(JsonNamingPolicy.CamelCase.ConvertName(member.Name));

    private static string TypeKey(Type type)
        => (type.IsGenericType ? type.GetGenericTypeDefinition() : type).FullName!.Replace('+', '.');

    private static string ParameterTypeKey(Type type)
    {
        if (type.IsByRef)
        {
            return ParameterTypeKey(type.GetElementType()!) + "@";
        }

        if (type.IsArray)
        {
            return ParameterTypeKey(type.GetElementType()!) + "[]";
        }

        if (!type.IsGenericType || type.IsGenericTypeDefinition)
        {
            return (type.FullName ?? type.Name).Replace('+', '.');
        }

        var definitionName = TypeKey(type);
        var name = definitionName[..definitionName.IndexOf('`')];
        return name + "{" + string.Join(",", type.GetGenericArguments().Select(ParameterTypeKey)) + "}";
    }
}
