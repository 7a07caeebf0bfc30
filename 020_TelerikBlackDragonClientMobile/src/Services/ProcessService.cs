using System.ComponentModel.Composition;
using System.Diagnostics;

namespace Telerik.BlackDragon.Client.Mobile.Services
{
	[Export(typeof(IProcessService))]
	public class ProcessService : IProcessService
	{
		/// <summary>
		/// Returns the exit code; if the timeout passes first, the process is killed before
		/// ExitCode is read.
		/// </summary>
		public int RunProcess(ProcessStartInfo processStartInfo, int timeOut,
			DataReceivedEventHandler handleDataReceived = null, DataReceivedEventHandler handleErrorReceived = null)
		{
			using (var process = Process.Start(processStartInfo))
			{
				// Handlers must be attached before reading starts, or early lines would be missed.
				AttachEventHandlers(process, handleDataReceived, handleErrorReceived);

				//ensures our output is in the right order
				process.BeginErrorReadLine();
				process.BeginOutputReadLine();

				if (process.WaitForExit(timeOut))
				{
					//ensures our output is actually dumped before the process exits
					process.WaitForExit();
				}
				else
				{
					ProcessHelper.KillProcess(process);
					process.WaitForExit();
				}

				DettachEventHandlers(process, handleDataReceived, handleErrorReceived);

				return process.ExitCode;
			}
		}

		private static void AttachEventHandlers(Process process, DataReceivedEventHandler handleDataReceived, DataReceivedEventHandler handleErrorReceived)
		{
		    if (handleDataReceived != null)
		    {
		        process.OutputDataReceived += handleDataReceived;
		    }
		    if (handleErrorReceived != null)
		    {
		        process.ErrorDataReceived += handleErrorReceived;
		    }
		}

		private static void DettachEventHandlers(Process process, DataReceivedEventHandler handleDataReceived, DataReceivedEventHandler handleErrorReceived)
		{
		    if (handleDataReceived != null)
		    {
		        process.OutputDataReceived -= handleDataReceived;
		    }
		    if (handleErrorReceived != null)
		    {
		        process.ErrorDataReceived -= handleErrorReceived;
		    }
		}
	}
}
