/*
 * Base for auth handlers with a two-phase challenge flow: HandleAuth asks the state whether its
 * own CallbackUrl is a callback and dispatches to the subclass's HandleCallback or
 * HandleChallenge. StoreState always returns true.
 */
namespace Belvara.Core.Auth.Handler.Challenge;

public abstract class ChallengedAuthHandler<TOptions, TState> : IAuthHandler<TOptions, TState> where TOptions : IEquatable<TOptions> where TState : IChallengedAuthState, new()
{
    public abstract string Name { get; }

    public bool StoreState => true;

    public async Task HandleAuth(Guid id, TOptions options, TState state)
    {
        // The state decides which phase runs, so the same entry point serves both the first and
        // second request.
        if (state.IsCallback(state.CallbackUrl))
        {
            await this.HandleCallback(id, options, state);
        }
        else
        {
            await this.HandleChallenge(id, options, state);
        }
    }

    protected abstract Task HandleCallback(Guid id, TOptions options, TState state);
    protected abstract Task HandleChallenge(Guid id, TOptions options, TState state);
}
