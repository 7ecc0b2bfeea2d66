/*
 * Starts the UI: sets up exception handling, builds services from the arguments, then runs the app
 * with an optional project path. Any exception during startup ends in an initialization-failure
 * exit.
 */
using System;
using System.IO;
using Belvara.Common;
using Belvara.Core.Exceptions;
using Belvara.Core.Utils;
using Belvara.UI.Resources;
using Belvara.UI.UiServices;

namespace Belvara.UI;

public static class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        ExceptionHandler.Setup();

        var services = AppUiServices.BuildServices(args);
        // Disposal of the services is tied to the app-exited event.
        Core.AppEvents.AppExited += (_, _) => services.Dispose();

        try
        {
            var project = GetProjectArgument(args);

            services.RunApp(project);
        }
        catch (Exception ex)
        {
            services.ExitWithError(ExitCodes.InitializationFailed, Strings.Errors_InitializationFailed, ex);
        }
    }

    private static string? GetProjectArgument(string[] args)
    {
        if (args.Length == 0) return null;

        var firstArg = args[0];
        // A macOS first-installation warning argument is not a project path, so it yields no
        // project.
        if (AppEnvironment.IsMacOsFirstInstallationWarningArgument(firstArg)) return null;

        return Path.GetFullPath(firstArg);
    }
}
