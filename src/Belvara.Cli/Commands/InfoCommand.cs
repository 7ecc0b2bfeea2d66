/*
 * Prints app, OS and process details as one key-value table, adding project rows only when a
 * project is active. All values are read from AppInfoService and ProjectAccessor at call time and
 * turned into strings. Nothing else is written, and the task is already complete on return.
 */
using Belvara.Common;
using Abstractions = Belvara.CliGenerator.Abstractions;
using System.CommandLine;
using Belvara.Cli.Api.Rendering;
using Belvara.Core.AppInfos;
using Belvara.Core.Projects;

namespace Belvara.Cli.Commands;

[global::Belvara.CliGenerator.Abstractions.Command("info", "Prints information about the app and the project", Abstractions.BelvaraProjectRequirement.Required, "ixmenia info -p ./my-project.krproj")]
public class InfoCommand : global::Belvara.CliGenerator.Abstractions.ICommand
{
	readonly AppInfoService _appInfoService;
	readonly ProjectAccessor _projectAccessor;
	readonly IConsole _console;
	public InfoCommand(AppInfoService appInfoService, IConsole console, ProjectAccessor projectAccessor)
	{
		this._appInfoService = appInfoService;
		this._console = console;
		this._projectAccessor = projectAccessor;
	}
	public Task Invoke()
	{
		// Rows appear in this list's order. Enums and the OS version are turned into text with
		// ToString.
		var entries = new List<(string, string)>
		{
			("Version", this._appInfoService.AppInfo.InstalledVersion),
			("Release channel", this._appInfoService.AppInfo.ReleaseChannel.ToString()),
			("Telemetry enabled", this._appInfoService.AppInfo.TelemetryEnabled.ToString()),
			("Theme", this._appInfoService.AppInfo.Theme.ToString()),
			("Runtime identifier", this._appInfoService.AppInfo.RuntimeIdentifier),
			("OS Version", this._appInfoService.AppInfo.OSVersion.ToString()),
			("OS Description", this._appInfoService.AppInfo.OSDescription),
			("OS architecture", this._appInfoService.AppInfo.OSArch.ToString()),
			("Process architecture", this._appInfoService.AppInfo.ProcessArch.ToString()),
		};

		// ActiveProject is read only after this check, so without an active project the table ends
		// at the process architecture row.
		if (this._projectAccessor.IsActiveProjectSet)
		{
			var activeProject = this._projectAccessor.ActiveProject;
			entries.Add(("Project", activeProject.Name));
			entries.Add(("Project path", activeProject.Path));
			entries.Add(("Project id", activeProject.Id.ToString()));
			// ActiveEnvironment may be null. Both environment rows are then still added, each with
			// an empty string, so an active project always adds exactly five rows.
			entries.Add(("Active environment id", activeProject.ActiveEnvironment?.Id.ToString() ?? string.Empty));
			entries.Add(("Active environment name", activeProject.ActiveEnvironment?.Name ?? string.Empty));
		}

		this._console.AppendKeyValueTable(entries);

		return Task.CompletedTask;
	}
}
