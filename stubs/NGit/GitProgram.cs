// Stand-in for NGit's own object, pack and transport code: every operation runs the git program
// (System.Diagnostics.Process) and reads its porcelain/plumbing output.
namespace NGit
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using NGit.Api.Errors;
    using NGit.Errors;
    using NGit.Internal;
    using NGit.Util;

    internal sealed class GitResult
    {
        public GitResult(int exitCode, byte[] output, string error)
        {
            this.ExitCode = exitCode;
            this.Output = output;
            this.Error = error;
        }

        public int ExitCode { get; }

        public byte[] Output { get; }

        public string Error { get; }

        public string Text => Encoding.UTF8.GetString(this.Output);

        /// <summary>
        /// The NUL-separated fields of -z output.
        /// </summary>
        public string[] Fields => this.Text.Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);

        public string FirstErrorLine => this.Error.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0) ?? ("git exited with code " + this.ExitCode);
    }

    internal static class GitProgram
    {
        private static readonly Regex AuthFailure = new Regex(@"Authentication failed|could not read (Username|Password)|terminal prompts disabled|Access denied|\b40[13]\b|Permission denied \(publickey", RegexOptions.IgnoreCase);
        private static readonly Regex NotFound = new Regex(@"not found|does not exist|does not appear to be a git repository|\b404\b", RegexOptions.IgnoreCase);
        private static readonly Regex HungUp = new Regex(@"hung up unexpectedly|early EOF|RPC failed", RegexOptions.IgnoreCase);

        public static GitResult Run(string workDir, IEnumerable<string> args, byte[] input = null, ProgressMonitor monitor = null, IDictionary<string, string> environment = null)
        {
            var info = new ProcessStartInfo("git", string.Join(" ", args.Select(Quote)))
            {
                WorkingDirectory = workDir,
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardErrorEncoding = Encoding.UTF8,
            };
            foreach (var name in new[] { "GIT_DIR", "GIT_WORK_TREE", "GIT_INDEX_FILE" })
            {
                info.EnvironmentVariables.Remove(name);
            }

            info.EnvironmentVariables["GIT_TERMINAL_PROMPT"] = "0";
            info.EnvironmentVariables["GIT_LITERAL_PATHSPECS"] = "1";
            info.EnvironmentVariables["LC_ALL"] = "C";
            if (FS.DETECTED.UserHome != null)
            {
                info.EnvironmentVariables["HOME"] = FS.DETECTED.UserHome;
            }

            foreach (var variable in environment ?? new Dictionary<string, string>())
            {
                info.EnvironmentVariables[variable.Key] = variable.Value;
            }

            using (var process = Process.Start(info))
            {
                var output = new MemoryStream();
                var outputTask = Task.Run(() => process.StandardOutput.BaseStream.CopyTo(output));
                var lines = new ConcurrentQueue<string>();
                var error = new StringBuilder();
                var errorTask = Task.Run(() => ReadLines(process.StandardError, lines, error));
                if (input != null)
                {
                    process.StandardInput.BaseStream.Write(input, 0, input.Length);
                }

                process.StandardInput.Close();

                // Progress and cancellation are handled on the calling thread, as the library did.
                var progress = new ProgressParser(monitor);
                monitor?.Start(ProgressMonitor.UNKNOWN);
                while (!errorTask.Wait(50))
                {
                    progress.Handle(lines);
                    if (monitor != null && monitor.IsCancelled())
                    {
                        try
                        {
                            process.Kill();
                        }
                        catch (InvalidOperationException)
                        {
                        }

                        throw new OperationCanceledException();
                    }
                }

                outputTask.Wait();
                process.WaitForExit();
                progress.Handle(lines);
                progress.EndTask();
                return new GitResult(process.ExitCode, output.ToArray(), error.ToString());
            }
        }

        /// <summary>
        /// Runs git and returns its output, or throws with git's message when it fails.
        /// </summary>
        public static GitResult Check(GitResult result)
        {
            if (result.ExitCode != 0)
            {
                throw new JGitInternalException(result.Error.Trim().Length > 0 ? result.Error.Trim() : result.FirstErrorLine);
            }

            return result;
        }

        public static bool IsAuthFailure(string error) => AuthFailure.IsMatch(error);

        /// <summary>
        /// The transport error for a failed remote operation.
        /// </summary>
        public static Exception RemoteFailure(string uri, GitResult result)
        {
            if (IsAuthFailure(result.Error))
            {
                return new TransportException(uri + ": " + JGitText.Get().notAuthorized);
            }

            if (NotFound.IsMatch(result.Error))
            {
                return new NoRemoteRepositoryException(uri + ": " + result.FirstErrorLine);
            }

            return new TransportException(uri + ": " + result.FirstErrorLine);
        }

        public static bool IsHungUp(string error) => HungUp.IsMatch(error);

        /// <summary>
        /// Quotes one argument so both the Windows and the Mono command-line parsers give it back whole.
        /// </summary>
        private static string Quote(string argument)
        {
            if (argument.Length > 0 && argument.IndexOfAny(new[] { ' ', '\t', '\n', '"', '\'', '\\' }) < 0)
            {
                return argument;
            }

            var quoted = new StringBuilder("\"");
            var backslashes = 0;
            foreach (var c in argument)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }

                quoted.Append('\\', c == '"' ? (backslashes * 2) + 1 : backslashes).Append(c);
                backslashes = 0;
            }

            return quoted.Append('\\', backslashes * 2).Append('"').ToString();
        }

        private static void ReadLines(StreamReader reader, ConcurrentQueue<string> lines, StringBuilder error)
        {
            var buffer = new char[4096];
            var line = new StringBuilder();
            int count;
            while ((count = reader.Read(buffer, 0, buffer.Length)) > 0)
            {
                lock (error)
                {
                    error.Append(buffer, 0, count);
                }

                for (var i = 0; i < count; i++)
                {
                    if (buffer[i] == '\r' || buffer[i] == '\n')
                    {
                        lines.Enqueue(line.ToString());
                        line.Clear();
                    }
                    else
                    {
                        line.Append(buffer[i]);
                    }
                }
            }

            lines.Enqueue(line.ToString());
        }

        /// <summary>
        /// Turns git's progress lines ("Receiving objects:  50% (5/10)", "remote: Counting objects: 3, done.")
        /// into monitor tasks; a server-side task title gets the prefix "remote:".
        /// </summary>
        private sealed class ProgressParser
        {
            private static readonly Regex ProgressLine = new Regex(@"^(remote: *)?([A-Z][A-Za-z ]*?):\s+(?:\d+% \((\d+)/(\d+)\)|(\d+))(.*)$");
            private readonly ProgressMonitor monitor;
            private string task;
            private int done;

            public ProgressParser(ProgressMonitor monitor)
            {
                this.monitor = monitor;
            }

            public void Handle(ConcurrentQueue<string> lines)
            {
                string line;
                while (lines.TryDequeue(out line))
                {
                    var match = ProgressLine.Match(line.Trim());
                    if (this.monitor == null || !match.Success)
                    {
                        continue;
                    }

                    var title = (match.Groups[1].Success ? "remote:" : string.Empty) + match.Groups[2].Value;
                    var completed = int.Parse(match.Groups[3].Success ? match.Groups[3].Value : match.Groups[5].Value);
                    if (title != this.task)
                    {
                        this.EndTask();
                        this.monitor.BeginTask(title, match.Groups[4].Success ? int.Parse(match.Groups[4].Value) : ProgressMonitor.UNKNOWN);
                        this.task = title;
                        this.done = 0;
                    }

                    if (completed > this.done)
                    {
                        this.monitor.Update(completed - this.done);
                        this.done = completed;
                    }

                    if (match.Groups[6].Value.Contains("done"))
                    {
                        this.EndTask();
                    }
                }
            }

            public void EndTask()
            {
                if (this.task != null)
                {
                    this.monitor.EndTask();
                    this.task = null;
                }
            }
        }
    }
}
