/*
 * Registers the deserializer as a singleton and adds the collection and environment importers,
 * returning the same service collection for chaining.
 */
using Belvara.Importer.Api;
using Microsoft.Extensions.DependencyInjection;

namespace Belvara.Importer.Postman;

public static class PostmanImporterServices
{
    public static IServiceCollection AddPostmanImporter(this IServiceCollection services)
    {
        return services.AddSingleton<PostmanDeserializer>()
            .AddProjectImporter<CollectionImporter>()
            .AddProjectImporter<EnvironmentImporter>();
    }
}
