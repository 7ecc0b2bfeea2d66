/*
 * Supplies a property's script type from the active environment: when one is set, its merged JSON
 * content is described by a JsonTypeDescriptor under "environment/active"; otherwise null is
 * returned.
 */
using Belvara.Core.Api.Typings;
using Belvara.Core.Projects;
using Microsoft.Extensions.DependencyInjection;

namespace Belvara.Core.Scripting;

[AttributeUsage(AttributeTargets.Property)]
public sealed class ActiveEnvironmentScriptTypeAttribute : TypeDescriptorOverrideAttribute
{
    public override ITypeDescriptor? GetTypeDescriptor(IServiceProvider sp, object? state)
    {
        var projectAccessor = sp.GetRequiredService<ProjectAccessor>();
        if (!projectAccessor.IsActiveEnvironmentSet)
        {
            return null;
        }

        return new JsonTypeDescriptor(projectAccessor.ActiveEnvironment.MergedContent, true, "environment/active");
    }
}
