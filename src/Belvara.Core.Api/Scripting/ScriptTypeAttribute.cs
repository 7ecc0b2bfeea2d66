/*
 * Parameter or property attribute whose GetTypeDescriptor returns a new ReflectionTypeDescriptor
 * for the stored Type, passing the service provider and state through.
 */
using System;
using Belvara.Core.Api.Typings;

namespace Belvara.Core.Api.Scripting;

[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property)]
public sealed class ScriptTypeAttribute(Type type) : TypeDescriptorOverrideAttribute
{
    public Type Type { get; } = type;

    public override ITypeDescriptor GetTypeDescriptor(IServiceProvider sp, object? state)
    {
        return new ReflectionTypeDescriptor(Type, sp, state);
    }
}
