/*
 * Starts the Android emulator executable from an SDK tools folder and reports which running
 * emulator instance it became. It can also find an instance that is already running by its virtual
 * device name. The started launcher process is wrapped in an output observable, and its output and
 * error streams are read asynchronously. A timer then polls WMI every half second for a child of
 * that launcher whose name matches emulator-%.exe, and reads the child's main window title. When
 * the title matches a four-digit number, a colon and a name, the observable emits an identifier
 * built from that number and completes.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.ServiceLocation;

namespace Telerik.BlackDragon.Client.Mobile.Android.Emulator
{
    internal static class AndroidProcessHelper
    {
        public static IObservable<string> StartAndroidEmulator(string sdkToolsPath, string arguments, ILogger logger)
        {
            return AndroidEmulatorProcess.Start(sdkToolsPath, arguments, logger);
        }

        public static bool TryGetRunningProcessIdentifier(string avdName, out string emulatorId)
        {
            return AndroidEmulatorProcess.TryGetRunningProcessIdentifier(avdName, out emulatorId);
        }

        /// <summary>
        /// Each instance owns one launcher Process and is used once: the static Start creates it,
        /// starts it and returns its output stream.
        /// </summary>
        private class AndroidEmulatorProcess
        {
            private const string EmulatorName = "emulator";
            private const string EmulatorParentFileName = "emulator.exe";
            private const string EmulatorChildFileNameStart = "emulator-";

            private const string RunningEmulatorIdStringFormat = "running.emulator.id.telerik.appbuilder = emulator-{0}";
            private const string QuerySearchStringFormat = "SELECT * FROM Win32_Process WHERE ParentProcessId='{0}' AND Name LIKE 'emulator-%.exe'";
            private const string ChildEmulatorFileNamePattern = @"emulator-.+";
            private const string ChildEmulatorProcessMainWindowTitlePattern = @"^\s*(5[56][5-9][0-9]):(.+)\s*$";

            private const int MaxNumberOfChecks = 600; // 600 * 500ms period = 300s = 5m

            private readonly TimeSpan intervalBetweenEachCheck = TimeSpan.FromMilliseconds(500);
            private readonly Process parentProcess;
            private readonly ILogger logger;
            /// <summary>
            /// Assigned in Start before polling begins, because the polling completion handler
            /// pushes the identifier into this observable.
            /// </summary>
            private ProcessOutputObservable observableOutput;

            private AndroidEmulatorProcess(string sdkToolsPath, string arguments, ILogger logger)
            {
                this.logger = logger;
                this.parentProcess = new Process()
                {
                    StartInfo = ProcessHelper.CreateProcessStartInfo(System.IO.Path.Combine(sdkToolsPath, EmulatorParentFileName), arguments),
                    EnableRaisingEvents = true,
                };
            }

            public static IObservable<string> Start(string sdkToolsPath, string arguments, ILogger logger)
            {
                var process = new AndroidEmulatorProcess(sdkToolsPath, arguments, logger);
                var output = process.Start();
                return output;
            }

            public static bool TryGetRunningProcessIdentifier(string avdName, out string emulatorId)
            {
                emulatorId = null;
                // ProcessName has no .exe extension and the pattern is unanchored, so any process
                // whose name contains "emulator-" followed by at least one character is examined.
                var childProcesses = System.Diagnostics.Process.GetProcesses().Where(process => childEmulatorFileNameRegex.IsMatch(process.ProcessName)).ToArray();
                foreach (var childProcess in childProcesses)
                {
                    var match = childEmulatorProcessMainWindowTitleRegex.Match(childProcess.MainWindowTitle);
                    if (match.Success)
                    {
                        // The comparison with the AVD name is exact and case-sensitive, and the
                        // first matching process wins. For a title "5554:MyAvd" and avdName
                        // "MyAvd", emulatorId becomes RunningEmulatorIdStringFormat with 5554 in
                        // place of {0}.
                        if (match.Groups[2].Value == avdName)
                        {
                            emulatorId = string.Format(RunningEmulatorIdStringFormat, match.Groups[1].Value);
                            return true;
                        }
                    }
                }

                return false;
            }

            private IObservable<string> Start()
            {
                this.observableOutput = new ProcessOutputObservable(this.parentProcess, this.logger, false);

                // BeginOutputReadLine and BeginErrorReadLine may only be called after Start, so
                // this order is required.
                this.parentProcess.Start();
                this.parentProcess.BeginOutputReadLine();
                this.parentProcess.BeginErrorReadLine();

                // Polling starts without waiting, so the caller gets the observable at once and
                // the identifier arrives on it later.
                this.NotifyForEmulatorIdentifier();
                return this.observableOutput;
            }

            private void NotifyForEmulatorIdentifier()
            {
                string emulatorId = null;
                // The out argument inside the TakeWhile predicate writes into the captured
                // emulatorId local, so the completion handler sees the identifier found on the
                // tick that stopped the sequence. If Take reaches 600 ticks without a match, the
                // sequence also completes, and null is emitted before completion. The completion
                // handler runs on the SynchronizationContext obtained from the service locator.
                Observable
                    .Interval(this.intervalBetweenEachCheck)
                    .Take(MaxNumberOfChecks)
                    .TakeWhile(i => !this.TryNotifyForEmulatorIdentifier(out emulatorId))
                    .ObserveOn(ServiceLocator.Current.GetInstance<SynchronizationContext>())
                    .Subscribe(
                        i => { },
                        () =>
                        {
                            this.observableOutput.OnNext(emulatorId);
                            this.observableOutput.OnCompleted();
                        });
            }

            private bool TryNotifyForEmulatorIdentifier(out string emulatorId)
            {
                var childProcess = this.GetChildProcess();
                if (childProcess != null)
                {
                    return this.TryNotifyForEmulatorIdentifier(childProcess, out emulatorId);
                }

                emulatorId = null;
                return false;
            }

            private bool TryNotifyForEmulatorIdentifier(Process process, out string emulatorId)
            {
                var match = childEmulatorProcessMainWindowTitleRegex.Match(process.MainWindowTitle);
                if (match.Success)
                {
                    emulatorId = string.Format(RunningEmulatorIdStringFormat, match.Groups[1].Value);
                    return true;
                }

                emulatorId = null;
                return false;
            }

            private Process GetChildProcess()
            {
                try
                {
                    // The WMI query filters on the launcher's process id, so only its direct
                    // children are found, and only the first result is used.
                    string queryString = string.Format(QuerySearchStringFormat, this.parentProcess.Id);
                    ManagementObjectSearcher search = new ManagementObjectSearcher(queryString);
                    var processes = search.Get();
                    var process = processes.OfType<ManagementBaseObject>().FirstOrDefault();
                    if (process != null)
                    {
                        // WMI reports ProcessId as a boxed UInt32, which must be unboxed as UInt32
                        // before it is converted to the int that GetProcessById takes.
                        var processId = (UInt32)process["ProcessId"];
                        // If the child process exits between the query and this call, the next tick tries again.
                        return Process.GetProcessById((int)processId);
                    }
                }
                catch (ArgumentException)
                {
                }
                catch (ManagementException)
                {
                }

                // A null result means no child was found yet, or an ArgumentException or
                // ManagementException was swallowed; either way the current tick reports no match
                // and polling continues.
                return null;
            }

            /// <summary>
            /// Both regexes are static and compiled once, and are shared by the static lookup and
            /// the per-instance polling.
            /// </summary>
            private static readonly Regex childEmulatorProcessMainWindowTitleRegex = new Regex(ChildEmulatorProcessMainWindowTitlePattern, RegexOptions.Compiled);
            private static readonly Regex childEmulatorFileNameRegex = new Regex(ChildEmulatorFileNamePattern, RegexOptions.Compiled);
        }
    }
}
