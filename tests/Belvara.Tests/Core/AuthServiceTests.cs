/*
 * Tests of AuthService inside a newly opened project. Basic and static configs yield their header
 * values, a name cannot be added twice, and removing an auth clears it from directory settings.
 * NewConfig serializes typed options into the JsonElement that AuthConfig holds, and the provider
 * string selects the handler that reads them.
 */
using Belvara.Common.Utils;
using Belvara.Core.Api.Auth;
using Belvara.Core.Auth;
using Belvara.Core.Auth.Handler.Basic;
using Belvara.Core.Auth.Handler.Static;
using Belvara.Core.DirectorySettings;
using Belvara.Core.Exceptions;
using Belvara.Data.Models;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Belvara.Tests.Core;

public class AuthServiceTests
{
    [Fact]
    public async Task BasicAndStaticConfigs_GiveTheirHeaderValues()
    {
        using var host = new CoreTestHost();
        await using var scope = await host.OpenNewProject();
        var service = scope.ServiceProvider.GetRequiredService<AuthService>();

        var basic = await service.AddAuth(NewConfig("api user", "basic", new BasicAuthOptions { Username = "user", Password = "pass" }));
        var token = await service.AddAuth(NewConfig("token", "static", new StaticAuthOptions { Value = "Bearer abc" }));

        // The basic handler returns the Basic scheme followed by the username and password encoded
        // as that scheme requires.
        Assert.Equal("Basic dXNlcjpwYXNz", (await service.GetValidAuthState(basic.Id)).State!.PrefixedAuthValue);
        var tokenState = await scope.ServiceProvider.GetRequiredService<IAuthProvider>().GetValidAuthState(token.Id, CancellationToken.None);
        // The static handler returns the configured value as given, including its own Bearer
        // prefix, and reports it as AuthType.ComputedValue.
        Assert.Equal(("Bearer abc", AuthType.ComputedValue), (tokenState.State.PrefixedAuthValue, tokenState.AuthType));
        // Auth names are unique: a second "token" is rejected even with different options.
        await Assert.ThrowsAsync<AuthAlreadyExistsException>(() => service.AddAuth(NewConfig("token", "static", new StaticAuthOptions())));
    }

    [Fact]
    public async Task RemoveAuth_DropsItFromDirectorySettings()
    {
        using var host = new CoreTestHost();
        await using var scope = await host.OpenNewProject();
        var service = scope.ServiceProvider.GetRequiredService<AuthService>();
        var directorySettings = scope.ServiceProvider.GetRequiredService<DirectorySettingsService>();
        var directory = Path.Join(host.Root, "project");
        var token = await service.AddAuth(NewConfig("token", "static", new StaticAuthOptions { Value = "abc" }));
        // Directory settings refer to the auth only by its id. The certificate id is random and
        // matches no stored certificate.
        await directorySettings.SaveSettings(directory, new DirectorySettingsEntry { AuthId = token.Id, ClientCertificateId = Guid.NewGuid() });

        await service.RemoveAuth(token.Id);

        Assert.Empty(service.GetAuths());
        // Removing the auth also resets AuthId in the directory's saved settings to null.
        Assert.Null((await directorySettings.GetSettings(directory)).AuthId);
    }

    private static AuthConfig NewConfig<T>(string name, string provider, T options)
        => new(name, provider) { Options = JsonUtil.SerializeToElement(options) };
}
