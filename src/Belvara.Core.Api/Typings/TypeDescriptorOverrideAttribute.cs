/*
 * Base class for attributes that supply their own type descriptor, built from the service provider
 * and state, in place of the one reflection would build.
 */
namespace Belvara.Core.Api.Typings;

[AttributeUsage(AttributeTargets.All)]
public abstract class TypeDescriptorOverrideAttribute : Attribute
{
    public abstract ITypeDescriptor GetTypeDescriptor(IServiceProvider sp, object state);
}
