/*
 * Passes window placement reads and writes to a WindowInformationStorage obtained through
 * RunInNewScope, and keeps only the root service provider, holding no storage instance between
 * calls.
 */
using Belvara.Data;
using Belvara.Data.Models;
using Microsoft.Extensions.DependencyInjection;

namespace Belvara.Core.Utils;

/// <summary>
/// Reads and stores window placements, each call in its own scope.
/// </summary>
public class WindowInformationService
{
    private readonly IServiceProvider _serviceProvider;

    public WindowInformationService(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    public WindowInformation GetWindowInformation(string name)
        => _serviceProvider.RunInNewScope<WindowInformationStorage, WindowInformation>(x => x.GetWindowInformation(name));

    public void StoreWindowInformation(WindowInformation windowInformation)
        => _serviceProvider.RunInNewScope<WindowInformationStorage>(x => x.StoreWindowInformation(windowInformation));
}
