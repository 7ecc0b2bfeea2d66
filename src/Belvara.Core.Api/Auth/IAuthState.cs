/*
 * Auth value for a header; PrefixedAuthValue joins HeaderPrefix and the value with one space, e.g.
 * "Bearer abc", or gives the bare value when the prefix is empty.
 */
using System;

namespace Belvara.Core.Api.Auth;

public interface IAuthState
{
    string NonPrefixedAuthValue { get; }

    bool IsValid { get; }

    string HeaderPrefix => string.Empty;

    string PrefixedAuthValue => string.IsNullOrEmpty(HeaderPrefix) ? NonPrefixedAuthValue : $"{HeaderPrefix} {NonPrefixedAuthValue}";

    bool UserChallengeNeeded => false;

    /// <exception cref="Exception">Thrown if the state is not valid</exception>
    void EnsureValid();
}
