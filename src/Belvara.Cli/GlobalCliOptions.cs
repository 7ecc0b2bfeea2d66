/*
 * Holds the parsed project path and verbose flag. EnsureInitialized throws until SetInitialized
 * has been called.
 */
using Belvara.Core;

namespace Belvara.Cli;

public class GlobalCliOptions
{
    private bool _initialized;

    public string ProjectPath { get; set; } = ".";

    public bool Verbose { get; set; }

    internal void EnsureInitialized()
    {
        if (!_initialized)
        {
            throw new InvalidOperationException($"{nameof(GlobalCliOptions)} is not initialized");
        }
    }

    internal void SetInitialized()
    {
        _initialized = true;
    }
}
