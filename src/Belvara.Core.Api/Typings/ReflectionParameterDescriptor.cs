/*
 * Describes a method parameter through reflection. Its type comes from a
 * TypeDescriptorOverrideAttribute on the parameter when one is present, and otherwise from a
 * ReflectionTypeDescriptor of the declared type.
 */
using System.Reflection;
using Belvara.Common.XmlDocs;

namespace Belvara.Core.Api.Typings;

public class ReflectionParameterDescriptor : IParameterDescriptor
{
    private readonly ParameterInfo _parameter;
    private readonly IServiceProvider _serviceProvider;
    private readonly object _state;

    public ReflectionParameterDescriptor(ParameterInfo parameter, IServiceProvider serviceProvider, object state)
    {
        _parameter = parameter;
        _serviceProvider = serviceProvider;
        _state = state;

        // Nullability is computed once, from the write state, which describes what may be passed
        // in.
        Nullability = new NullabilityInfoContext().Create(_parameter).WriteState;
    }

    /// <summary>
    /// Reflection can report a null name, and an empty string is returned in that case.
    /// </summary>
    public string Name => _parameter.Name ?? string.Empty;
    public NullabilityState Nullability { get; }

    public ITypeDescriptor GetParameterType() => _parameter.GetCustomAttribute<TypeDescriptorOverrideAttribute>()?.GetTypeDescriptor(_serviceProvider, _state) ?? new ReflectionTypeDescriptor(_parameter.ParameterType, _serviceProvider, _state);
    public string? GetDocumentation() => XmlDocsStore.GetXmlDoc(_parameter);
}
