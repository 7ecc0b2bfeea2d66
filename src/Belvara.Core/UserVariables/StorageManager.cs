using Belvara.Data;
using Microsoft.Extensions.DependencyInjection;

namespace Belvara.Core.UserVariables;

/// <summary>
/// Runs work on the scoped user variable storage in a scope of its own.
/// </summary>
internal static class StorageManager
{
    internal static Task<T> ExecuteOnUserVariableStorage<T>(Func<UserVariableStorage, Task<T>> func, IServiceProvider serviceProvider)
        => serviceProvider.RunInNewScope<UserVariableStorage, T>(func);

    internal static void ExecuteOnUserVariableStorage(Action<UserVariableStorage> action, IServiceProvider serviceProvider)
        => serviceProvider.RunInNewScope(action);
}
