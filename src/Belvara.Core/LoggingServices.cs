/*
 * Sets up the app's logging from the Logging configuration section. The section's filters and a
 * minimum level are applied first, and the console provider is added if enabled. When file logging
 * is on, a Serilog provider that writes to the path provider's log file is registered lazily in
 * the container, and it is disposed when AppEvents raises AppExiting.
 */
using Belvara.Core.Configuration;
using Belvara.Data.Api.FileSystem;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Serilog;
using System.Globalization;

namespace Belvara.Core;

internal static class LoggingServices
{
    internal static IServiceCollection AddBelvaraLogging(this IServiceCollection services, IConfiguration belvaraConfiguration)
    {
        var loggingOptions = belvaraConfiguration.GetSection("Logging");
        // A missing Logging section makes Get return null, so the defaults of a new
        // BelvaraLoggingOptions apply.
        var belvaraLoggingOptions = loggingOptions.Get<BelvaraLoggingOptions>() ?? new BelvaraLoggingOptions();

        return services.AddLogging(builder =>
        {
            // Log to console
            builder.AddConfiguration(loggingOptions);
            builder.SetMinimumLevel(belvaraLoggingOptions.Level);
            if (belvaraLoggingOptions.EnableConsole)
            {
                builder.AddConsole();
            }

            if (!belvaraLoggingOptions.EnableFiles)
            {
                return;
            }

            // Log to Serilog
            builder.Services.AddSingleton<ILoggerProvider>(sp =>
            {
                var pathProvider = sp.GetRequiredService<IPathProvider>();

                // The async wrapper moves writes to a background worker. blockWhenFull makes
                // callers wait instead of dropping events when its buffer is full, and shared lets
                // several processes append to one file.
                var logger = new Serilog.LoggerConfiguration()
                    .WriteTo.Async(x => x.File(
                        pathProvider.LogFile,
                        outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                        formatProvider: CultureInfo.InvariantCulture,
                        fileSizeLimitBytes: belvaraLoggingOptions.FileSizeLimitBytes,
                        shared: true,
                        rollOnFileSizeLimit: true,
                        retainedFileCountLimit: belvaraLoggingOptions.RetainedFileCountLimit),
                        blockWhenFull: true)
                    .CreateLogger();

                var logProvider = new Serilog.Extensions.Logging.SerilogLoggerProvider(logger, dispose: true);

                // With dispose: true, disposing the provider also disposes the Serilog logger,
                // which flushes events still queued in the async sink before exit.
                AppEvents.AppExiting += (_, _) =>
                {
                    logProvider.Dispose();
                };

                return logProvider;
            });
        });
    }
}
