using Belvara.Data;
using Belvara.Data.Exceptions;
using Belvara.Data.FileSystem;
using Microsoft.Extensions.Logging;
using System;
using System.IO;

namespace Belvara.Core.Exceptions
{
    /// <summary>
    /// This class is designed to handle exceptions that occur in the application's global context,
    /// such as those not caught within try-catch blocks.
    /// </summary>
    /// <remarks>
    /// **Instantiation:** This class is managed by the application's dependency injection container.
    /// It should not be instantiated directly.
    /// </remarks>
    /// <remarks>
    /// **Necessity:** Avoid using this class in async contexts (e.g., event handlers or callbacks).
    /// While it might seem useful for catching seemingly uncatchable errors, it often masks the underlying
    /// issue and can lead to unexpected behavior. Instead, use appropriate techniques like `try-catch`
    /// blocks, thread dispatchers, or error resolvers to take corrective actions. These approaches provide
    /// a more robust and reliable way to handle exceptions within the application.
    /// </remarks>
    public class ExceptionHandler : IExceptionHandler
    {
        /// <summary>
        /// Static so the AppDomain handler registered in Setup can log without an instance; the
        /// first logger constructed is kept.
        /// </summary>
        static ILogger<ExceptionHandler>? _logger;

        public ExceptionHandler(ILogger<ExceptionHandler> logger)
        {
            if (_logger == null)
            {
                _logger = logger;
            }
        }

        /// <summary>
        /// Installs a process-wide handler; calling it more than once registers duplicate handlers
        /// and logs each crash repeatedly.
        /// </summary>
        public static void Setup()
        {
            AppDomain.CurrentDomain.UnhandledException += (_, e) =>
            {
                LogException(e.ExceptionObject, e.IsTerminating);
            };
        }

        public void HandleException(Exception ex)
            => LogException(ex, false);

        /// <summary>
        /// ex is an object because the AppDomain handler can report non-Exception throwables.
        /// </summary>
        static void LogException(object? ex, bool isTerminating)
        {
            // No logger has been created yet, for example during startup, so the error goes to
            // stderr and is appended to the log file directly.
            if (_logger == null)
            {
                var errorMessage = "unhandled exception occured";
                Console.Error.WriteLine(errorMessage);
                Console.Error.WriteLine(ex);

                // Writing the log file may itself fail; that failure is swallowed so it cannot
                // replace the original error.
                try
                {
                    File.AppendAllLines(PathProvider.Provider.LogFile, new[]
                    {
                        errorMessage,
                        ex?.ToString() ?? "null exception"
                    });
                }
                catch
                {
                    Console.Error.WriteLine("Failed to write to log file");
                }
            }
            else if (ex is Exception e)
            {
                _logger.LogError(e, "unhandled exception occured");
            }
            else
            {
                _logger.LogError("unhandled exception of type {ExceptionType} occured: {Exception}", ex?.GetType(), ex);
            }

            // Only a terminating crash raises the exit event, giving shutdown work a chance to
            // run.
            if (isTerminating)
            {
                AppEvents.OnAppExiting();
            }
        }
    }
}
