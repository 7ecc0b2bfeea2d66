using Belvara.Core.Api.Auth;

namespace Belvara.Core.Auth;

/// <summary>
/// Keeps the options the state was made for, so a state is dropped once its options change.
/// </summary>
public record AuthStateCacheEntry(object Options, IAuthState State);
