using Belvara.Core.Api.Auth;
using Belvara.Infra.Api.Adapters;

namespace Belvara.Core.Auth.Handler;

/// <summary>
/// A non-generic entry point, so handlers can be stored and looked up by provider name without
/// knowing their options and state types.
/// </summary>
public interface IAuthHandlerAdapter : IAdapter<string>
{
    Type OptionsType { get; }

    Type StateType { get; }

    AuthType AuthType { get; }

    bool StoreState { get; }

    Task HandleAuth(Guid id, object? options, IAuthState? state);
}
