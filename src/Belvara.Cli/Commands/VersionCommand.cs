/*
 * Prints only the installed version string on one line. It is the same value InfoCommand shows in
 * its Version row, with no label or table.
 */
using Belvara.Common;
using K = Belvara.CliGenerator.Abstractions;
using System.CommandLine;
using Belvara.Core.AppInfos;

namespace Belvara.Cli.Commands;

[global::Belvara.CliGenerator.Abstractions.Command("version", "Show version information")]
public class VersionCommand : global::Belvara.CliGenerator.Abstractions.ICommand
{
	readonly AppInfoService _appInfoService;
	readonly IConsole _console;
	public VersionCommand(AppInfoService appInfoService, IConsole console)
	{
		this._appInfoService = appInfoService;
		this._console = console;
	}
	public Task Invoke()
	{
		// The value is written as is, with nothing added but the line break.
		this._console.WriteLine(this._appInfoService.AppInfo.InstalledVersion);

		return Task.CompletedTask;
	}
}
