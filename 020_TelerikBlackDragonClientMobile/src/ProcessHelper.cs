using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Logging;

namespace Telerik.BlackDragon.Client.Mobile
{
	/// <summary>
	/// Replays every line already seen to each new subscriber, then forwards live lines.
	/// </summary>
	public class ProcessOutputObservable : IObservable<string>
	{
		private const string ProcessFailedExitCodeMessageFormat = "{0} {1} exited with code {2}";

		private readonly Subject<string> observableOutput;
		private readonly System.Collections.Concurrent.ConcurrentQueue<string> input;
		private readonly List<string> errorOutput;
		private readonly Process process;
		private readonly bool completeOnExit;
		private readonly ILogger logger;

		public ProcessOutputObservable(Process process, ILogger logger)
			: this(process, logger, true)
		{
		}

		public ProcessOutputObservable(Process process, ILogger logger, bool completeOnExit)
		{
			input = new System.Collections.Concurrent.ConcurrentQueue<string>();
			observableOutput = new Subject<string>();
			errorOutput = new List<string>();

			this.process = process;
			this.completeOnExit = completeOnExit;
			this.logger = logger;

			SubscribeToProcessEvents();
		}

		public IDisposable Subscribe(IObserver<string> observer)
		{
			// Earlier lines are pushed before subscribing, so lines arriving during this call
			// reach the observer only through the queue if they came first.
			NotifyObserverForCurrentInput(observer);

			var observerReference = observableOutput.Subscribe(observer);
			return observerReference;
		}

		public void OnNext(string inputLine)
		{
			observableOutput.OnNext(inputLine);
			// Lines are kept for replay to later subscribers.
			input.Enqueue(inputLine);
		}

		public void OnCompleted()
		{
			observableOutput.OnCompleted();
		}

		private void NotifyObserverForCurrentInput(IObserver<string> observer)
		{
			foreach (var inputLine in input)
			{
				observer.OnNext(inputLine);
			}
		}

		private void SubscribeToProcessEvents()
		{
			process.EnableRaisingEvents = true;
			process.OutputDataReceived += HandleOutputDataReceived;
			process.ErrorDataReceived += HandleErrorDataReceived;
			process.Exited += OnProcessExited;
		}

		private void UnsubscribeFromProcessEvents()
		{
			process.OutputDataReceived -= HandleOutputDataReceived;
			process.ErrorDataReceived -= HandleErrorDataReceived;
			process.Exited -= OnProcessExited;
		}

		private void HandleErrorDataReceived(object sender, DataReceivedEventArgs e)
		{
			// Stderr lines are only collected here and reported if the exit code is non-zero.
			errorOutput.Add(e.Data);
		}

		private void HandleOutputDataReceived(object sender, DataReceivedEventArgs e)
		{
			if (e.Data != null)
			{
				OnNext(e.Data);
			}
		}

		private void OnProcessExited(object sender, EventArgs e)
		{
			// There could be remaining inputs in the process streams which haven't been read yet,
			// because the process has exited, so they are awaited to ensure they are handled by the observable.
			process.WaitForExit();

			// On a non-zero exit, the message puts the tool name, arguments and exit code first,
			// then stderr, then the rest of stdout.
			if (process.ExitCode != 0)
			{
				var processStartInfo = process.StartInfo;
				var errorMessage = string.Format(ProcessFailedExitCodeMessageFormat, Path.GetFileNameWithoutExtension(processStartInfo.FileName), processStartInfo.Arguments, process.ExitCode);
				errorOutput.Insert(0, errorMessage);

				var standardOutput = string.Join(Environment.NewLine, input);
				errorOutput.Add(standardOutput);

				try
				{
					// Subject.OnError rethrows to no observer; this catch is there for an
					// observer's exception being raised from the call.
					observableOutput.OnError(new ProcessFailedException(string.Join(Environment.NewLine, errorOutput)));
				}
				catch (ProcessFailedException processFailedException)
				{
					logger.LogException(processFailedException);
				}
			}

			// Handlers are removed once all remaining stdout has been delivered.
			UnsubscribeFromProcessEvents();

			// With completeOnExit false, the caller must call OnCompleted itself.
			if (completeOnExit)
			{
				OnCompleted();
			}
		}
	}

	public static class ProcessHelper
	{
		private const int MillisecondsWaitForExit = 2000;

		public static IObservable<string> StartProcess(string fileName, string arguments, ILogger logger)
		{
			var process = new Process
			{
				StartInfo = CreateProcessStartInfo(fileName, arguments),
				EnableRaisingEvents = true
			};

			// The observable must subscribe to process events before Start, or an early exit would
			// be missed.
			var processOutputObservable = new ProcessOutputObservable(process, logger);

			process.Start();
			process.BeginOutputReadLine();
			process.BeginErrorReadLine();

			return processOutputObservable;
		}

		public static ProcessStartInfo CreateProcessStartInfo(string fileName, string args)
		{
			var processStartInfo = new ProcessStartInfo(fileName, args);

			// NOTE: A window creation failure will result in an unhandled exception from .NET that catches us by surprise.
			// Starting the app with the "Hidden" window style does not work.
			processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
			processStartInfo.CreateNoWindow = true;
			// UseShellExecute must be false for stream redirection to be allowed.
			processStartInfo.UseShellExecute = false;
			processStartInfo.RedirectStandardError = true;
			processStartInfo.RedirectStandardOutput = true;

			return processStartInfo;
		}

		public static void ExitProcess(Process processToExit)
		{
			// According to MSDN the CloseMainWindow method might not immediately return.
			var canBeClosed = processToExit.CloseMainWindow();

			if (canBeClosed)
			{
				Action closeProcess = () =>
				{
					var remainingMilisecondsToExit = MillisecondsWaitForExit;

					// Waits at most two seconds on a pool thread so the caller is not blocked.
					var processExitedCleanly = processToExit.WaitForExit(remainingMilisecondsToExit);
					if (!processExitedCleanly)
					{
						KillProcess(processToExit);
					}
					else
					{
						processToExit.Close();
					}
				};

				Task.Run(closeProcess);
			}
			else
			{
				// A process with no main window to close is killed at once.
				KillProcess(processToExit);
			}
		}

		public static void KillProcess(Process processToKill)
		{
			try
			{
				processToKill.Kill();
			}
			catch (Win32Exception)
			{
				// This exception means that the process was already closed and we can safely accept it.
			}
			catch (InvalidOperationException)
			{
				// The process has already exited, so there is nothing to kill.
			}
		}
	}
}
