using Belvara.Core.Api.Auth;

namespace Belvara.Core.Auth.Handler;

/// <summary>
/// Options must be equatable, so changed options can be detected; the state needs a parameterless
/// constructor, so a fresh state can be built.
/// </summary>
public interface IAuthHandler<TOptions, TState>
    where TOptions : IEquatable<TOptions>
    where TState : IAuthState, new()
{
    string Name { get; }

    AuthType AuthType => AuthType.ComputedValue;

    /// <summary>
    /// Whether the state is kept in the database beyond the in-memory cache.
    /// </summary>
    bool StoreState => false;

    Task HandleAuth(Guid id, TOptions options, TState state);
}
