/*
 * Runs the git provider against real repositories made by the git program in a temporary folder:
 * cloning with history and remote branches, a clone from a missing remote, and init followed by a
 * partial commit. Each test builds a provider over a named subfolder of one shared root, and
 * Dispose deletes that root after each test.
 */
using System;
using System.IO;
using System.Linq;
using Telerik.BlackDragon.Common.Data.VersionControlService;
using Telerik.BlackDragon.Common.VersionControl.Providers;
using Xunit;

namespace Telerik.BlackDragon.Tests.VersionControl
{
    public class GitProviderTests : IDisposable
    {
        private readonly GitFolder folder = new GitFolder();

        /// <summary>
        /// Creates the subfolder before building the provider, so each provider works in an
        /// existing, empty folder under the shared root.
        /// </summary>
        private GitProvider Provider(string name)
        {
            var path = Path.Combine(this.folder.Root, name);
            Directory.CreateDirectory(path);
            return new GitProvider(new VersionControlContext("Tester", "tester@example.test", this.folder.Root, path));
        }

        [Fact]
        public void ClonesARepositoryWithItsHistory()
        {
            var source = this.folder.Repository("source", "index.html", "<html/>");

            using (var provider = this.Provider("clone"))
            {
                Assert.True(provider.Clone(source, new RecordingCallback()));

                Assert.Equal("<html/>", File.ReadAllText(Path.Combine(this.folder.Root, "clone", "index.html")));
                // The remote read back is the exact source path passed to Clone, the only commit
                // is "first", and a fresh clone has no pending changes.
                Assert.Equal(source, provider.GetRemote());
                Assert.Equal("first", provider.GetCommits().Single().CommentText.Trim());
                Assert.Empty(provider.GetStatus());
            }
        }

        [Fact]
        public void BranchesOfTheRemoteAreListedBesideTheLocalOnes()
        {
            var source = this.folder.Repository("source", "index.html", "<html/>");
            GitFolder.Git(source, "branch feature");

            using (var provider = this.Provider("clone"))
            {
                Assert.True(provider.Clone(source, new RecordingCallback()));

                // The feature branch exists only in the source, so after cloning it is expected
                // once in the list and with no local name.
                var feature = Assert.Single(provider.GetBranches(), b => b.BranchName == "feature");
                Assert.Null(feature.LocalName);
            }
        }

        [Fact]
        public void AMissingRemoteFailsTheCloneAndLeavesNoRepository()
        {
            using (var provider = this.Provider("clone"))
            {
                // Nothing exists at the "none" path; the test expects an exception rather than a
                // false result, and no .git folder left in the clone folder.
                Assert.Throws<InvalidRemoteException>(() => provider.Clone(Path.Combine(this.folder.Root, "none"), new RecordingCallback()));
                Assert.False(Directory.Exists(Path.Combine(this.folder.Root, "clone", ".git")));
            }
        }

        [Fact]
        public void InitCommitsOnceAndCommitTakesOnlyTheNamedPaths()
        {
            using (var provider = this.Provider("work"))
            {
                // Init is called twice; a total of two commits after one explicit Commit shows the
                // two Init calls together made exactly one.
                provider.Init();
                provider.Init();
                var work = Path.Combine(this.folder.Root, "work");
                File.WriteAllText(Path.Combine(work, "a.txt"), "a");
                File.WriteAllText(Path.Combine(work, "b.txt"), "b");

                provider.Commit(new[] { "a.txt" }, "only a");

                Assert.Equal(2, provider.GetCommits().Count());
                // b.txt stays the only pending change, so Commit took only the named path, and
                // .gitignore is expected to exist without showing as a change.
                Assert.Equal(new[] { "b.txt" }, provider.GetStatus().Select(c => c.FilePath).ToArray());
                Assert.True(File.Exists(Path.Combine(work, ".gitignore")));
            }
        }

        /// <summary>
        /// xUnit calls Dispose after each test, removing the root with every repository and clone
        /// made in it.
        /// </summary>
        public void Dispose()
        {
            this.folder.Dispose();
        }
    }
}
