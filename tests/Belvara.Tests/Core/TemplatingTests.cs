/*
 * Tests that template rendering reads the active environment, and that a malformed expression
 * fails with a parse error. Both environments define host, and prod is made active, so only prod
 * values may appear.
 */
using Belvara.Core.Api.Templating;
using Belvara.Core.Environments;
using Belvara.Core.Exceptions;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Belvara.Tests.Core;

public class TemplatingTests
{
    [Fact]
    public async Task Render_UsesActiveEnvironment_AndReportsParseErrors()
    {
        using var host = new CoreTestHost();
        await using var scope = await host.OpenNewProject();
        var environments = scope.ServiceProvider.GetRequiredService<EnvironmentService>();
        await environments.AddEnvironment(EnvironmentServiceTests.NewEnvironment("dev", """{"host":"dev.test"}"""));
        await environments.AddEnvironment(EnvironmentServiceTests.NewEnvironment("prod", """{"host":"prod.test"}"""));
        await environments.SetActiveEnvironment("prod");

        using var context = scope.ServiceProvider.GetRequiredService<ITemplateService>().NewContext();

        // env.host comes from prod's global content, and env.name is the environment's own name.
        Assert.Equal("https://prod.test/prod", await context.Render("https://{{ env.host }}/{{ env.name }}"));
        // The dangling + makes the expression unparsable, which raises TemplateParserException.
        var error = await Assert.ThrowsAsync<TemplateParserException>(() => context.Render("{{ env.host + }}"));
        Assert.Contains("Error parsing template", error.Message);
    }
}
