using System;

namespace Belvara.Core.Api.Auth;

/// <summary>
/// Source of an operation's auth state.
/// </summary>
public enum AuthType
{
    /// <summary>
    /// Auth state coming from resolved state.
    /// </summary>
    ComputedValue,

    /// <summary>
    /// Credentials come from the system, not from a computed value.
    /// </summary>
    SystemCredentials
}

/// <summary>
/// Resolved auth for one operation, tied to its provider and its configuration id.
/// </summary>
public interface IOperationAuthState
{
    string ProviderName { get; }

    Guid AuthConfigId { get; }

    IAuthState State { get; }

    AuthType AuthType { get; }
}
