/*
 * Base class for auth handlers that keep no state. HandleAuth does nothing by default and the auth
 * type defaults to ComputedValue; subclasses supply only Name and override the rest as needed.
 */
using System;
using System.Threading.Tasks;
using Belvara.Core.Api.Auth;

namespace Belvara.Core.Auth.Handler.Stateless
{
    public abstract class StatelessAuthHandler<TOptions> : IAuthHandler<TOptions, StatelessAuthState>
        where TOptions : IEquatable<TOptions>
    {
        public abstract string Name { get; }

        public virtual AuthType AuthType => AuthType.ComputedValue;

        public virtual Task HandleAuth(Guid id, TOptions options, StatelessAuthState state)
        {
            return Task.CompletedTask;
        }
    }
}
