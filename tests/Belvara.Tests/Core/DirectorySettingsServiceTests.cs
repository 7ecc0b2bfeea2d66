/*
 * Tests how directory settings are resolved along the directory tree. A child directory inherits
 * the fields it leaves unset from its parent and overrides the ones it sets. A sibling whose name
 * merely starts with the parent's name inherits nothing, and ResetClientCertificate stops an
 * inherited certificate.
 */
using Belvara.Core.DirectorySettings;
using Belvara.Data.Models;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Belvara.Tests.Core;

public class DirectorySettingsServiceTests
{
    [Fact]
    public async Task ChildDirectory_InheritsAndOverridesParentSettings()
    {
        using var host = new CoreTestHost();
        await using var scope = await host.OpenNewProject();
        var service = scope.ServiceProvider.GetRequiredService<DirectorySettingsService>();
        var parent = Path.Join(host.Root, "project", "api");
        var child = Path.Join(parent, "users");
        Directory.CreateDirectory(child);
        // The parent path plus "2" is api2, a sibling whose path text starts with the parent's. It
        // shows that inheritance follows directories, not string prefixes.
        Directory.CreateDirectory(parent + "2");
        Guid parentAuth = Guid.NewGuid(), childAuth = Guid.NewGuid(), cert = Guid.NewGuid();

        await service.SaveSettings(parent, new DirectorySettingsEntry { AuthId = parentAuth, ClientCertificateId = cert });
        await service.SaveSettings(child, new DirectorySettingsEntry { AuthId = childAuth });

        var resolved = await service.ResolveSettings(child);
        // The resolved settings take the child's own AuthId and the parent's certificate.
        Assert.Equal((childAuth, cert), (resolved.AuthId, resolved.ClientCertificateId));
        // Inherited settings leave out the child's own entry, giving the parent's auth and
        // certificate.
        var inherited = await service.ResolveInheritedSettings(child, null);
        Assert.Equal((parentAuth, cert), (inherited.AuthId, inherited.ClientCertificateId));
        Assert.Null((await service.ResolveSettings(parent + "2")).AuthId);

        // Saving again replaces the child's entry. With ResetClientCertificate the resolved
        // certificate becomes null instead of coming from the parent.
        await service.SaveSettings(child, new DirectorySettingsEntry { AuthId = childAuth, ResetClientCertificate = true });
        Assert.Null((await service.ResolveSettings(child)).ClientCertificateId);
    }
}
