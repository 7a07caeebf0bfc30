using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Telerik.BlackDragon.Tests.VersionControl
{
    /// <summary>
    /// A temporary folder for the version-control tests' repositories, made by the git program, with the home folder
    /// that the provider reads.
    /// </summary>
    internal sealed class GitFolder : IDisposable
    {
        public GitFolder()
        {
            // Windows always sets these; the provider reads them once per process.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("HOMEDRIVE")))
            {
                Environment.SetEnvironmentVariable("HOMEDRIVE", string.Empty + Path.DirectorySeparatorChar);
            }

            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("HOMEPATH")))
            {
                Environment.SetEnvironmentVariable("HOMEPATH", Path.GetTempPath());
            }

            Directory.CreateDirectory(this.Root);
        }

        public string Root { get; } = Path.Combine(Path.GetTempPath(), "vc-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Makes the repository <paramref name="name"/> under the root, with one commit "first" of one file.
        /// </summary>
        public string Repository(string name, string file, string text)
        {
            var folder = Path.Combine(this.Root, name);
            Directory.CreateDirectory(folder);
            Git(folder, "init -q");
            File.WriteAllText(Path.Combine(folder, file), text);
            Git(folder, "add " + file);
            Git(folder, "commit -q -m first");
            return folder;
        }

        public void Dispose()
        {
            try
            {
                // git leaves its object files read-only.
                foreach (var file in Directory.GetFiles(this.Root, "*", SearchOption.AllDirectories))
                {
                    File.SetAttributes(file, FileAttributes.Normal);
                }

                Directory.Delete(this.Root, true);
            }
            catch (IOException)
            {
            }
        }

        internal static void Git(string folder, string arguments)
        {
            var info = new ProcessStartInfo("git", arguments) { WorkingDirectory = folder, UseShellExecute = false };
            info.EnvironmentVariables["GIT_AUTHOR_NAME"] = info.EnvironmentVariables["GIT_COMMITTER_NAME"] = "Source";
            info.EnvironmentVariables["GIT_AUTHOR_EMAIL"] = info.EnvironmentVariables["GIT_COMMITTER_EMAIL"] = "source@example.test";
            using (var process = Process.Start(info))
            {
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }
    }
}
