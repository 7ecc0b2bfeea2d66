/*
 * Tests of plan-gated features and of collection upkeep when a directory moves. A host built with
 * alwaysUseProPlan set to true stands for a paid plan, and false stands for the free plan.
 * RunOperationScript creates call.krop through the "rest" invoker registered by AddBelvaraRestCore
 * and attaches a script. It stores the operation, then initializes and starts an invoker scope for
 * that path with scripts enabled.
 */
using Belvara.Core.Exceptions;
using Belvara.Core.Invoker;
using Belvara.Core.Operations;
using Belvara.Core.UserVariables;
using Belvara.Data.Models;
using Belvara.Rest.Core;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Belvara.Tests.Core;

public class PlanTests
{
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task CreatingCollection_NeedsPaidPlan(bool alwaysUseProPlan)
    {
        using var host = new CoreTestHost(alwaysUseProPlan);
        await using var scope = await host.OpenNewProject();
        var collections = scope.ServiceProvider.GetRequiredService<OperationCollectionService>();

        // The task is created once and then either awaited or handed to ThrowsAsync, so both plans
        // run the same call.
        var create = collections.Create("all");

        if (alwaysUseProPlan)
        {
            await create;
        }
        else
        {
            await Assert.ThrowsAsync<PaidPlanRequiredException>(() => create);
        }

        // all.krcol exists only when creation was allowed, so the rejected call left no file
        // behind.
        Assert.Equal(alwaysUseProPlan, File.Exists(Path.Join(host.Root, "project", "all.krcol")));
    }

    [Fact]
    public async Task MovingDirectory_LeavesSiblingDirectoryEntriesOfCollections()
    {
        using var host = new CoreTestHost(alwaysUseProPlan: true);
        await using var scope = await host.OpenNewProject();
        var project = Path.Join(host.Root, "project");
        Directory.CreateDirectory(Path.Join(project, "api"));
        Directory.CreateDirectory(Path.Join(project, "api2"));
        var collection = Path.Join(project, "all.krcol");
        // The collection lists operations by project-relative path with forward slashes.
        await File.WriteAllTextAsync(collection, """{"operations": ["api/a.krop", "api2/b.krop"]}""");

        // Moving api to rest must rewrite api/a.krop to rest/a.krop and leave api2/b.krop alone,
        // even though its text starts with api.
        await scope.ServiceProvider.GetRequiredService<OperationDirectoryService>()
            .MoveOperationDirectory(Path.Join(project, "api"), Path.Join(project, "rest"));

        var stored = await File.ReadAllTextAsync(collection);
        Assert.Contains("\"rest/a.krop\"", stored);
        Assert.Contains("\"api2/b.krop\"", stored);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task OperationScript_RunsOnlyOnPaidPlan(bool alwaysUseProPlan)
    {
        using var host = new CoreTestHost(alwaysUseProPlan, services => services.AddBelvaraRestCore());
        await using var scope = await host.OpenNewProject();

        await RunOperationScript(host, scope, "belvara.variables.set('ran', true);");

        // VariableState comes from the root provider, so it sees the variable the script set
        // inside the scope. On the free plan the script does not run and "ran" is absent.
        Assert.Equal(alwaysUseProPlan, host.Services.GetRequiredService<VariableState>().Contains("ran"));
    }

    [Fact]
    public async Task OperationScript_ModulesInTwoFoldersImportTheirOwnRelativeFile()
    {
        using var host = new CoreTestHost(alwaysUseProPlan: true, services => services.AddBelvaraRestCore());
        await using var scope = await host.OpenNewProject();
        var dir = Path.Join(host.Root, "project");
        foreach (var name in new[] { "a", "b" })
        {
            Directory.CreateDirectory(Path.Join(dir, name));
            // Both folders hold files with the same names, and each util.js exports its own
            // folder's name.
            File.WriteAllText(Path.Join(dir, name, "mod.js"), "export { x } from './util.js';");
            File.WriteAllText(Path.Join(dir, name, "util.js"), $"export const x = '{name}';");
        }

        // The result is "ab" only if './util.js' resolves against each importing module's folder,
        // giving a and then b rather than the same module twice.
        await RunOperationScript(host, scope, "import { x as a } from './a/mod.js'; import { x as b } from './b/mod.js'; belvara.variables.set('ab', a + b);");

        Assert.Equal("ab", host.Services.GetRequiredService<VariableState>().Get("ab")?.GetString());
    }

    private static async Task RunOperationScript(CoreTestHost host, AsyncServiceScope scope, string script)
    {
        var operations = scope.ServiceProvider.GetRequiredService<OperationService>();
        // The path matches where CreateOperation("rest", "call", ...) places the file: call.krop
        // in the project directory.
        var path = Path.Join(host.Root, "project", "call.krop");
        await operations.CreateOperation("rest", "call", null, null);
        var operation = await operations.LoadOperationWithDetails(path);
        // The script goes into the stored operation because the invoker scope is created from the
        // file path, not from this object.
        operation.Script = new OperationScript { Content = script };
        await operations.StoreOperation(operation);

        await using var invoker = scope.ServiceProvider.GetRequiredService<InvokerScopeFactory>().CreateOperationInvokerScope(path, disableScripts: false);
        // The script runs on start, before any request is sent.
        await invoker.Initialize();
        await invoker.Start();
    }
}
