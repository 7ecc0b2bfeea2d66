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

        var create = collections.Create("all");

        if (alwaysUseProPlan)
        {
            await create;
        }
        else
        {
            await Assert.ThrowsAsync<PaidPlanRequiredException>(() => create);
        }

        Assert.Equal(alwaysUseProPlan, File.Exists(Path.Join(host.Root, "project", "all.krcol")));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task OperationScript_RunsOnlyOnPaidPlan(bool alwaysUseProPlan)
    {
        using var host = new CoreTestHost(alwaysUseProPlan, services => services.AddBelvaraRestCore());
        await using var scope = await host.OpenNewProject();
        var operations = scope.ServiceProvider.GetRequiredService<OperationService>();
        var path = Path.Join(host.Root, "project", "call.krop");
        await operations.CreateOperation("rest", "call", null, null);
        var operation = await operations.LoadOperationWithDetails(path);
        operation.Script = new OperationScript { Content = "belvara.variables.set('ran', true);" };
        await operations.StoreOperation(operation);

        await using (var invoker = scope.ServiceProvider.GetRequiredService<InvokerScopeFactory>().CreateOperationInvokerScope(path, disableScripts: false))
        {
            // The script runs on start, before any request is sent.
            await invoker.Initialize();
            await invoker.Start();
        }

        Assert.Equal(alwaysUseProPlan, host.Services.GetRequiredService<VariableState>().Contains("ran"));
    }
}
