/*
 * Registers the Insomnia importer, with the deserializer as a singleton and the importer added
 * through AddProjectImporter.
 */
using Belvara.Importer.Api;
using Microsoft.Extensions.DependencyInjection;

namespace Belvara.Importer.Insomnia;

public static class InsomniaImporterServices
{
    public static IServiceCollection AddInsomniaImporter(this IServiceCollection services)
    {
        services.AddSingleton<InsomniaDeserializer>();

        services.AddProjectImporter<InsomniaImporter>();

        return services;
    }
}
