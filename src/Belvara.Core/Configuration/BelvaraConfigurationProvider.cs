/*
 * Builds the application configuration from layered sources, binds it to BelvaraConfig and
 * registers both with the service collection. Sources are added in this order: user config file,
 * working-directory belvara.config.json, BELVARA_ environment variables, command line. A later
 * source overrides an earlier one for the same key. The environment provider turns underscores
 * into section separators, and for keys containing _DOT_ it also adds a variant with a literal
 * dot.
 */
using Belvara.Common.Extensions;
using Belvara.Common.Utils;
using Belvara.Data.Api.Models;
using Belvara.Data.FileSystem;
using Belvara.Data.Models;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Belvara.Core.Configuration;

internal static class BelvaraConfigurationProvider
{
    internal static (IConfiguration, BelvaraConfig) AddBelvaraConfig(
        this IServiceCollection services,
        string[] cliArgs
    )
    {
        var configurationBuilder = new ConfigurationBuilder();

        configurationBuilder.AddJsonFile(PathProvider.Provider.ConfigFile, optional: true, reloadOnChange: false);

        // A belvara.config.json in the working directory overrides the user file.
        configurationBuilder.AddJsonFile("belvara.config.json", optional: true, reloadOnChange: false);

        configurationBuilder.Add(new BelvaraEnvironmentVariablesConfigurationSource());

        configurationBuilder.AddCommandLine(c =>
        {
            c.Args = cliArgs;

            // Every CLI alias of every option maps to that option's config property name;
            // ToDictionary throws ArgumentException if two options share an alias.
            c.SwitchMappings = BelvaraConfig.Options
                .SelectMany(x => x.CliOptionAliases
                    .Select(o => new { Key = o, x.ConfigPropertyName })
                )
                .ToDictionary(x => x.Key, x => x.ConfigPropertyName);
        });

        var configurationRoot = configurationBuilder.Build();

        // Get returns null when no values bind, and in that case a new BelvaraConfig with its
        // defaults is used.
        var config = configurationRoot.Get<BelvaraConfig>() ?? new BelvaraConfig();

        services.AddSingleton<IConfiguration>(configurationRoot);

        services.AddForwardRefSingleton<IBelvaraConfig, BelvaraConfig>(config);

        return (configurationRoot, config);
    }
}

/// <summary>
/// Reads BELVARA_-prefixed variables; an underscore separates sections, e.g. BELVARA_Logging_Level
/// becomes Logging:Level.
/// </summary>
public class BelvaraEnvironmentVariablesConfigurationProvider : ConfigurationProvider
{
    private const string EnvDotPlaceholder = "_DOT_";
    private const string EnvDotReplacement = ".";

    private const string Prefix = "BELVARA_";
    private const string SectionSeparator = "_";

    public override void Load()
    {
        // Keys are case-insensitive, so variables that differ only in case collapse into one
        // entry, and the one enumerated last wins.
        var data = new Dictionary<string, string?>(StringComparer.OrdinalIgnoreCase);

        foreach (var (k, v) in EnvironmentUtils.ListWithStrippedPrefix(Prefix))
        {
            var normalized = NormalizeKey(k);
            data[normalized] = v;

            // For k = "Tls_DOT_Mode" this adds "Tls.Mode" besides "Tls:DOT:Mode", both holding v;
            // the match is ordinal, so "_dot_" yields only the plain entry.
            if (k.Contains(EnvDotPlaceholder, StringComparison.Ordinal))
            {
                var dotNormalized = NormalizeKey(k.Replace(EnvDotPlaceholder, EnvDotReplacement, StringComparison.Ordinal));
                data[dotNormalized] = v;
            }
        }

        Data = data;
    }

    private static string NormalizeKey(string key)
    {
        // ConfigurationPath.KeyDelimiter is ":", the section separator the configuration system
        // uses.
        return key.Replace(SectionSeparator, ConfigurationPath.KeyDelimiter, StringComparison.Ordinal);
    }
}

public class BelvaraEnvironmentVariablesConfigurationSource : IConfigurationSource
{
    public IConfigurationProvider Build(IConfigurationBuilder builder)
    {
        return new BelvaraEnvironmentVariablesConfigurationProvider();
    }
}
