using Belvara.Data;
using Belvara.Data.Models;

namespace Belvara.Core.Utils;

/// <summary>
/// Holds a service provider; it exposes no members yet.
/// </summary>
public class WindowInformationService
{
    private readonly IServiceProvider _serviceProvider;

    public WindowInformationService(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }
}
