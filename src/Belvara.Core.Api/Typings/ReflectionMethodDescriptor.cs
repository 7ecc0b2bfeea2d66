/*
 * Describes a CLR method through reflection and reads its documentation from XmlDocsStore. The
 * service provider and state are handed to every parameter and return-type descriptor built here,
 * so overrides on nested types can use them. A subclass can change how parameters are described by
 * overriding BuildParameterDescriptor.
 */
using System.Reflection;
using Belvara.Common.XmlDocs;

namespace Belvara.Core.Api.Typings;

public class ReflectionMethodDescriptor : IMethodDescriptor
{
    private readonly MethodInfo _method;
    private readonly IServiceProvider _serviceProvider;
    private readonly object _state;

    public ReflectionMethodDescriptor(MethodInfo method, IServiceProvider serviceProvider, object state)
    {
        _method = method;
        _serviceProvider = serviceProvider;
        _state = state;
    }

    public string Name => _method.Name;

    public string? GetDocumentation() => XmlDocsStore.GetXmlDocSummary(_method);
    public string? GetReturnDocumentation() => XmlDocsStore.GetXmlDocReturn(_method);
    /// <summary>
    /// The parameters are built lazily, with a new descriptor created on each enumeration.
    /// </summary>
    public IEnumerable<IParameterDescriptor> GetParameters() => _method.GetParameters().Select(BuildParameterDescriptor);
    public ITypeDescriptor GetReturnType() => new ReflectionTypeDescriptor(_method.ReturnType, _serviceProvider, _state);

    protected virtual IParameterDescriptor BuildParameterDescriptor(ParameterInfo p) => new ReflectionParameterDescriptor(p, _serviceProvider, _state);
}
