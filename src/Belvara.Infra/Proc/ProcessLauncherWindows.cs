/*
 * Starts the process as given, with no wrapper command.
 */
using System.Diagnostics;

namespace Belvara.Infra.Proc;

public class ProcessLauncherWindows : IProcessLauncher
{
	public Process LaunchIndependent(ProcessStartInfo startInfo)
	{
		return Process.Start(startInfo)!;
	}
}
