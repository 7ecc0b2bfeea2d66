/*
 * Describes a CLR property through reflection. Its type comes from a
 * TypeDescriptorOverrideAttribute on the property, or else from the declared type. Nullability is
 * either supplied by the caller, as the nullable override attribute does, or read from the
 * property's annotations.
 */
using System.Reflection;
using Belvara.Common.XmlDocs;

namespace Belvara.Core.Api.Typings;

public class ReflectionPropertyDescriptor : IPropertyDescriptor
{
    private readonly PropertyInfo _propertyInfo;
    private readonly IServiceProvider _serviceProvider;
    private readonly object _state;

    /// <summary>
    /// This constructor takes a fixed nullability and does not inspect the property's annotations.
    /// </summary>
    public ReflectionPropertyDescriptor(IServiceProvider serviceProvider, object state, PropertyInfo propertyInfo, NullabilityState nullability)
    {
        _propertyInfo = propertyInfo;
        _serviceProvider = serviceProvider;
        _state = state;

        Nullability = nullability;
    }

    public ReflectionPropertyDescriptor(IServiceProvider serviceProvider, object state, PropertyInfo propertyInfo)
    {
        _propertyInfo = propertyInfo;
        _serviceProvider = serviceProvider;
        _state = state;

        var nullability = new NullabilityInfoContext().Create(_propertyInfo);
        // The read state is preferred; the write state is used only when the read state is
        // Unknown.
        Nullability = nullability.ReadState == NullabilityState.Unknown ? nullability.WriteState : nullability.ReadState;
    }

    public string Name => _propertyInfo.Name;
    public bool CanRead => _propertyInfo.CanRead;
    public bool CanWrite => _propertyInfo.CanWrite;

    public NullabilityState Nullability { get; }

    public string? GetDocumentation() => XmlDocsStore.GetXmlDocSummary(_propertyInfo);

    public ITypeDescriptor GetPropertyType() => _propertyInfo.GetCustomAttribute<TypeDescriptorOverrideAttribute>()?.GetTypeDescriptor(_serviceProvider, _state) ?? new ReflectionTypeDescriptor(_propertyInfo.PropertyType, _serviceProvider, _state);
}
