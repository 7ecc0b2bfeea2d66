/*
 * Registers the scoped project importer coordinator with the Postman and Insomnia importers and
 * returns the same collection so further registrations can chain.
 */
using Belvara.Importer.Insomnia;
using Belvara.Importer.Postman;
using Microsoft.Extensions.DependencyInjection;

namespace Belvara.Importer;

public static class ImporterServices
{
    public static IServiceCollection AddBelvaraProjectImporters(this IServiceCollection services)
    {
        return services
            .AddScoped<ProjectImporter>()
            .AddPostmanImporter()
            .AddInsomniaImporter();
    }
}
