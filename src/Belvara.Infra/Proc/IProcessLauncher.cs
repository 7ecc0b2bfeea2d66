/*
 * Contract for starting a process and returning its Process handle.
 */
using System.Diagnostics;

namespace Belvara.Infra.Proc;

public interface IProcessLauncher
{
	Process LaunchIndependent(ProcessStartInfo startInfo);
}
