/*
 * Lets an attribute on a property replace the descriptor that reflection would otherwise build for
 * it. The nullable variant asks a subclass whether the property is nullable, given the service
 * provider and state. When the subclass has no answer, it returns null.
 */
using System.Reflection;

namespace Belvara.Core.Api.Typings;

[AttributeUsage(AttributeTargets.Property)]
public abstract class PropertyDescriptorOverrideAttribute : Attribute
{
    public abstract IPropertyDescriptor GetPropertyDescriptor(IServiceProvider sp, object state, PropertyInfo property);
}

public abstract class PropertyDescriptorNullableOverrideAttribute : PropertyDescriptorOverrideAttribute
{
    protected abstract bool? IsNullable(IServiceProvider sp, object state);

    public override IPropertyDescriptor GetPropertyDescriptor(IServiceProvider sp, object state, PropertyInfo property)
    {
        var nullable = IsNullable(sp, state);
        // A null result makes ReflectionTypeDescriptor fall back to its default
        // ReflectionPropertyDescriptor.
        if (nullable == null) return null; // Do not override
        return new ReflectionPropertyDescriptor(sp, state, property, nullable.Value ? NullabilityState.Nullable : NullabilityState.NotNull);
    }
}
