/*
 * Checks how the resolver merges raw change entries: a rename replaces the add and delete of its
 * two paths, a delete and an add of one path both stay, and resolving hands the changes out and
 * empties the resolver. Resolve turns each result into one line of text, so content and order
 * compare in a single assertion.
 */
using System.Linq;
using Telerik.BlackDragon.Common.Data.VersionControlService;
using Telerik.BlackDragon.Common.VersionControl.Providers;
using Xunit;

namespace Telerik.BlackDragon.Tests.VersionControl
{
    public class PendingChangesResolverTests
    {
        private static ChangeItemData Change(ChangeType changeType, string filePath, string lastPath = null)
        {
            return new ChangeItemData { ChangeType = changeType, FilePath = filePath, LastPath = lastPath };
        }

        private static string[] Resolve(params ChangeItemData[] changes)
        {
            var resolver = new PendingChangesResolver();
            resolver.AddChanges(changes);
            // LastPath is shown only when set; a rename of a.txt to b.txt prints "Renamed b.txt <
            // a.txt".
            return resolver.ResolveChanges().Select(c => c.ChangeType + " " + c.FilePath + (c.LastPath == null ? string.Empty : " < " + c.LastPath)).ToArray();
        }

        [Fact]
        public void ARenameFoundLaterReplacesTheAddAndDeleteOfItsPaths()
        {
            // The rename comes last, yet the expected result lists it first and drops the Added
            // b.txt and Deleted a.txt it accounts for.
            var resolved = Resolve(
                Change(ChangeType.Added, "b.txt"),
                Change(ChangeType.Deleted, "a.txt"),
                Change(ChangeType.Modified, "c.txt"),
                Change(ChangeType.Renamed, "b.txt", "a.txt"));

            Assert.Equal(new[] { "Renamed b.txt < a.txt", "Modified c.txt" }, resolved);
        }

        [Fact]
        public void ADeleteDoesNotHideAnAddOfTheSamePath()
        {
            // Added comes in before Deleted, but the expected output lists Deleted first, and both
            // entries survive.
            Assert.Equal(new[] { "Deleted a.txt", "Added a.txt" }, Resolve(Change(ChangeType.Added, "a.txt"), Change(ChangeType.Deleted, "a.txt")));
        }

        [Fact]
        public void ARenameWhoseTargetIsTakenLeavesItsSourceFree()
        {
            // b.txt also has a Modified entry; the expected output keeps Modified b.txt and
            // Deleted a.txt and drops the rename, so a.txt is not taken by it.
            var resolved = Resolve(
                Change(ChangeType.Deleted, "a.txt"),
                Change(ChangeType.Renamed, "b.txt", "a.txt"),
                Change(ChangeType.Modified, "b.txt"));

            Assert.Equal(new[] { "Modified b.txt", "Deleted a.txt" }, resolved);
        }

        [Fact]
        public void ResolvingEmptiesTheResolver()
        {
            var resolver = new PendingChangesResolver();
            resolver.AddChanges(new[] { Change(ChangeType.Added, "a.txt") });

            // HasChanges reports the pending add before resolving and not after, and a second
            // ResolveChanges returns nothing.
            Assert.True(resolver.HasChanges(ChangeType.Added));
            Assert.Single(resolver.ResolveChanges());
            Assert.Empty(resolver.ResolveChanges());
            Assert.False(resolver.HasChanges(ChangeType.Added));
        }
    }
}
