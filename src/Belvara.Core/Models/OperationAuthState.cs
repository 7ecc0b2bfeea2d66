/*
 * Bundles an auth configuration with its handler, options and state, exposing the handler's key
 * and auth type.
 */
using Belvara.Core.Api.Auth;
using Belvara.Core.Auth.Handler;

namespace Belvara.Core.Models;

public record OperationAuthState(Guid AuthConfigId, IAuthHandlerAdapter Provider, object? ProviderOptions, IAuthState? State) : IOperationAuthState
{
    public string ProviderName => this.Provider.Key;

    public AuthType AuthType => this.Provider.AuthType;

    /// <summary>
    /// Forwards the stored id, options and state to the handler.
    /// </summary>
    internal Task HandleAuth() => this.Provider.HandleAuth(this.AuthConfigId, this.ProviderOptions, this.State);
}
