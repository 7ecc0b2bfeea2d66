/*
 * Marks a property as nullable in script type descriptions exactly when the project has no active
 * environment, resolving the ProjectAccessor from the service provider on every query.
 */
using Belvara.Core.Api.Typings;
using Belvara.Core.Projects;
using Microsoft.Extensions.DependencyInjection;

namespace Belvara.Core.Scripting;

[AttributeUsage(AttributeTargets.Property)]
public sealed class HasActiveEnvironmentScriptNullableAttribute : PropertyDescriptorNullableOverrideAttribute
{
    protected override bool? IsNullable(IServiceProvider sp, object? state)
    {
        var projectAccessor = sp.GetRequiredService<ProjectAccessor>();
        return !projectAccessor.IsActiveEnvironmentSet;
    }
}
