/*
 * Builds Basic credentials by UTF-8 encoding "username:password" and storing the Base64 text,
 * without any scheme prefix, in the state. It finishes synchronously and returns a completed task.
 */
using System.Text;
using Belvara.Core.Auth.Handler.Common;

namespace Belvara.Core.Auth.Handler.Basic;

public partial class BasicAuthHandler
{
    public string Name => ProviderName;

    public Task HandleAuth(Guid id, BasicAuthOptions options, BasicAuthState state)
    {
        // A null username or password interpolates as an empty string, so missing credentials
        // produce ":" rather than an exception.
        var bytes = Encoding.UTF8.GetBytes($"{options.Username}:{options.Password}");
        state.NonPrefixedAuthValue = Convert.ToBase64String(bytes);

        return Task.CompletedTask;
    }
}
