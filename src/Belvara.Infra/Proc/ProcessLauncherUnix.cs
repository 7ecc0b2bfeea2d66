/*
 * Runs the command under nohup, moving FileName into the first argument; mutates startInfo.
 */
using System.Diagnostics;

namespace Belvara.Infra.Proc;

public class ProcessLauncherUnix : IProcessLauncher
{
	public Process LaunchIndependent(ProcessStartInfo startInfo)
	{
		startInfo.ArgumentList.Insert(0, startInfo.FileName);
		startInfo.FileName = "nohup";
		return Process.Start(startInfo)!;
	}
}
