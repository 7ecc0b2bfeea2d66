using Belvara.Core.Api.Auth;

namespace Belvara.Core.Auth.Handler;

/// <summary>
/// Bridges the untyped handler lookup to a handler typed by its options and state classes.
/// </summary>
public class AuthHandlerAdapter<TOptions, TState> : IAuthHandlerAdapter
    where TOptions : IEquatable<TOptions>
    where TState : IAuthState, new()
{
    private readonly IAuthHandler<TOptions, TState> _handler;

    public AuthHandlerAdapter(IAuthHandler<TOptions, TState> handler)
    {
        _handler = handler;
    }

    public string Key => _handler.Name;

    public Type OptionsType => typeof(TOptions);

    public Type StateType => typeof(TState);

    public AuthType AuthType => _handler.AuthType;

    public bool StoreState => _handler.StoreState;

    public Task HandleAuth(Guid id, object? options, IAuthState? state)
    {
        // The casts fail if options or state do not match this handler's types.
        return _handler.HandleAuth(id, (TOptions)options!, (TState)state!);
    }
}
