using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Telerik.BlackDragon.Common.Data.VersionControlService;
using Telerik.BlackDragon.Common.VersionControl.Providers;
using Xunit;

namespace Telerik.BlackDragon.Tests.VersionControl
{
    public class GitProviderTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "gp-" + Guid.NewGuid().ToString("N"));

        public GitProviderTests()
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

            Directory.CreateDirectory(this.root);
        }

        private GitProvider Provider(string folder)
        {
            var path = Path.Combine(this.root, folder);
            Directory.CreateDirectory(path);
            return new GitProvider(new VersionControlContext("Tester", "tester@example.test", this.root, path));
        }

        private static void Git(string folder, string arguments)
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

        [Fact]
        public void ClonesARepositoryWithItsHistory()
        {
            var source = Path.Combine(this.root, "source");
            Directory.CreateDirectory(source);
            Git(source, "init -q");
            File.WriteAllText(Path.Combine(source, "index.html"), "<html/>");
            Git(source, "add index.html");
            Git(source, "commit -q -m first");

            using (var provider = this.Provider("clone"))
            {
                Assert.True(provider.Clone(source, new RecordingCallback()));

                Assert.Equal("<html/>", File.ReadAllText(Path.Combine(this.root, "clone", "index.html")));
                Assert.Equal(source, provider.GetRemote());
                Assert.Equal("first", provider.GetCommits().Single().CommentText.Trim());
                Assert.Empty(provider.GetStatus());
            }
        }

        [Fact]
        public void AMissingRemoteFailsTheCloneAndLeavesNoRepository()
        {
            using (var provider = this.Provider("clone"))
            {
                Assert.Throws<InvalidRemoteException>(() => provider.Clone(Path.Combine(this.root, "none"), new RecordingCallback()));
                Assert.False(Directory.Exists(Path.Combine(this.root, "clone", ".git")));
            }
        }

        [Fact]
        public void InitCommitsOnceAndCommitTakesOnlyTheNamedPaths()
        {
            using (var provider = this.Provider("work"))
            {
                provider.Init();
                provider.Init();
                var folder = Path.Combine(this.root, "work");
                File.WriteAllText(Path.Combine(folder, "a.txt"), "a");
                File.WriteAllText(Path.Combine(folder, "b.txt"), "b");

                provider.Commit(new[] { "a.txt" }, "only a");

                Assert.Equal(2, provider.GetCommits().Count());
                Assert.Equal(new[] { "b.txt" }, provider.GetStatus().Select(c => c.FilePath).ToArray());
                Assert.True(File.Exists(Path.Combine(folder, ".gitignore")));
            }
        }

        public void Dispose()
        {
            try
            {
                foreach (var file in Directory.GetFiles(this.root, "*", SearchOption.AllDirectories))
                {
                    File.SetAttributes(file, FileAttributes.Normal);
                }

                Directory.Delete(this.root, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
