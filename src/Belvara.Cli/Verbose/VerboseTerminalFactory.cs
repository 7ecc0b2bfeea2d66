/*
 * Chooses the verbose terminal implementation from the global verbose flag: the delegating
 * terminal when verbose is on, and the no-op terminal otherwise. Both methods resolve the same two
 * types and differ only in the interface they return, so each of those types must implement both
 * interfaces.
 */
using System;
using Belvara.Cli.Api;
using Microsoft.Extensions.DependencyInjection;

namespace Belvara.Cli.Verbose;

public class VerboseTerminalFactory
{
    private readonly GlobalCliOptions _options;
    private readonly IServiceProvider _serviceProvider;

    public VerboseTerminalFactory(GlobalCliOptions options, IServiceProvider serviceProvider)
    {
        _options = options;
        _serviceProvider = serviceProvider;
    }

    internal IVerboseTerminal CreateTerminal()
    {
        // Verbose is read only after EnsureInitialized, which ties these calls to
        // GlobalCliOptionsMiddleware having filled in the options first.
        _options.EnsureInitialized();
        return _options.Verbose
            ? _serviceProvider.GetRequiredService<VerboseDelegateTerminal>()
            : _serviceProvider.GetRequiredService<VerboseNoOpTerminal>();
    }

    internal IVerboseConsole CreateConsole()
    {
        _options.EnsureInitialized();
        return _options.Verbose
            ? _serviceProvider.GetRequiredService<VerboseDelegateTerminal>()
            : _serviceProvider.GetRequiredService<VerboseNoOpTerminal>();
    }
}
