/*
 * Gives IServiceCollection an extension that registers a concrete importer class T for
 * IProjectImporter via AddForwardRefScoped.
 */
using Belvara.Common.Extensions;
using Microsoft.Extensions.DependencyInjection;

namespace Belvara.Importer.Api;

public static class ImporterApiServices
{
    public static IServiceCollection AddProjectImporter<T>(this IServiceCollection services) where T : class, IProjectImporter =>
        services.AddForwardRefScoped<IProjectImporter, T>();
}
