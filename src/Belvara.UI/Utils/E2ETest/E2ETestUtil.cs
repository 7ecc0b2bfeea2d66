/*
 * Switches the service registrations into end-to-end test mode when the TEST_URL environment
 * variable is set and non-empty. The routing, path provider and window service are replaced by
 * their test versions, and an app-started hook is added.
 */
using System;
using Belvara.Core.Api;
using Belvara.Data.Api.FileSystem;
using Belvara.UI.UiServices;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Belvara.UI.Utils.E2ETest;

public static class E2ETestUtil
{
    /// <summary>
    /// Both environment variables are read once, when the type is first used.
    /// </summary>
    internal static string? TestUrl { get; } = Environment.GetEnvironmentVariable("TEST_URL");

    private static string? TestId { get; } = Environment.GetEnvironmentVariable("TEST_ID");

    internal static bool IsE2ETest => !string.IsNullOrEmpty(TestUrl);

    public static void Setup(ServiceCollection services)
    {
        if (!IsE2ETest) return;

        Console.WriteLine("Running in end to end test mode with test id "
                          + TestId + " and url " + TestUrl);

        // RemoveAll clears only registrations that already exist, so Setup must run after the
        // normal services are added for the test types to replace them.
        services.RemoveAll<RoutingUtil>();
        services.AddSingleton<RoutingUtil, E2ETestRoutingUtil>();

        services.RemoveAll<IPathProvider>();
        services.AddSingleton<IPathProvider, E2ETestPathProvider>();

        services.RemoveAll<WindowService>();
        services.AddSingleton<WindowService, E2ETestWindowService>();

        CoreApiServices.AddAppStartedHook<E2EAppStartedHook>(services);
    }
}
