/*
 * Holds the string keys the version-control module shares: command groups, wizard pages, tabs,
 * command names, provider names and labels, sample-repository prefixes, WPF image paths, and the
 * patterns for sample repositories and branch names. RepositoryHelper builds its provider lookup
 * tables from the provider, display-name and image constants, and RepositoriesListViewModelBuilder
 * filters sample repositories by the prefixes. All members are const except one static regex, so
 * any assembly that references a const embeds its value at compile time and keeps the old value
 * until it is rebuilt.
 */
namespace Telerik.BlackDragon.Client.Modules.VersionControl
{
    using System.Text.RegularExpressions;

    public class Constants
    {
        public const string ModifiedPrefixMenuCommandGroup = "VersionControlModifiedPrefixMenu";

        public const string RenamedPrefixMenuCommandGroup = "VersionControlRenamedPrefixMenu";

        public const string AddedPrefixMenuCommandGroup = "VersionControlAddedPrefixMenu";

        public const string ConflictPrefixMenuCommandGroup = "VersionControlConflictPrefixMenu";

        public const string VersionControlMagicBoxCommandGroup = "VersionControlMagicBox";

        /// <summary>
        /// The wizard key has the same text as ConfigureRemoteCommand, so the two compare equal
        /// wherever both are used as keys.
        /// </summary>
        public const string ConfigureRemoteWizard = "ConfigureRemote";

        public const string ConfigureRepositoryPage = "ConfigureRepository";

        public const string ConfigureGithubPage = "ConfigureGithub";

        public const string ConfigureCollaboratorsPage = "ConfigureCollaborators";

        public const string ChangesTab = "ChangesTab";

        public const string HistoryTab = "HistoryTab";

        public const string ConflictsTab = "ConflictsTab";

        public const string BranchesTab = "BranchesTab";

        public const string VersionControlCategory = "VersionControl";

        /// <summary>
        /// Defined as the category itself, so changing VersionControlCategory changes this command
        /// name too.
        /// </summary>
        public const string VersionControlCommand = VersionControlCategory;

        public const string DiffToolCommand = "DiffTool";

        public const string MergeToolCommand = "MergeTool";

        public const string CommitChangesCommand = "CommitChanges";

        public const string CommitAndPushChangesCommand = "CommitPushChanges";

        public const string RevertChangesCommand = "RevertChanges";

        public const string ResetChangesCommand = "ResetChanges";

        public const string RollbackChangesCommand = "RollbackChanges";

        public const string ReviewHistoryCommand = "ReviewHistory";

        public const string ResolveConflictsCommand = "ResolveConflicts";

        public const string ResolveLocalCommand = "ResolveLocal";

        public const string ResolveRemoteCommand = "ResolveRemote";

        public const string ResolveWorkspaceCommand = "ResolveWorkspace";

        public const string CreateBranchCommand = "CreateBranch";

        public const string DeleteBranchCommand = "DeleteBranch";

        public const string CheckoutBranchCommand = "CheckoutBranch";

        public const string MergeChangesCommand = "MergeChanges";

        public const string FetchChangesCommand = "FetchChanges";

        public const string PushChangesCommand = "PushChanges";

        public const string PushForceChangesCommand = "PushForceChanges";

        public const string PullChangesCommand = "PullChanges";

        public const string CloneRepositoryCommand = "CloneRepository";

        public const string ConfigureRemoteCommand = "ConfigureRemote";

        public const string InviteCollaboratorsCommand = "InviteCollaborators";

        public const string ManageBranchesCommand = "ManageBranches";

        /// <summary>
        /// Provider names are the keys of RepositoryHelper's tables and are matched without regard
        /// to case against the host taken from a repository URL, e.g. github.com reduces to github,
        /// which finds GitHub.
        /// </summary>
        public const string GitHubProviderName = "GitHub";

        public const string BitBucketProviderName = "BitBucket";

        public const string CodePlexProviderName = "CodePlex";

        public const string GoogleCodeProviderName = "GoogleCode";

        /// <summary>
        /// Each display name is the provider name itself, so the display lookup returns the
        /// canonical casing, e.g. bitbucket gives BitBucket.
        /// </summary>
        public const string GitHubDisplayName = GitHubProviderName;

        public const string BitBucketDisplayName = BitBucketProviderName;

        public const string CodePlexDisplayName = CodePlexProviderName;

        public const string GoogleCodeDisplayName = GoogleCodeProviderName;

        public const string LocalRepositoryDisplayName = "Local";

        /// <summary>
        /// Removed, ignoring case, from the last URL segment when RepositoryHelper extracts a
        /// repository name.
        /// </summary>
        public const string GitRepositorySuffix = ".git";

        /// <summary>
        /// The NativeScript and mobile website prefixes do not begin with this one, so a
        /// starts-with check on it does not pick up their repositories.
        /// </summary>
        public const string CordovaSampleRepositoryPrefix = "sample-";

        public const string NativeScriptSampleRepositoryPrefix = "nativescript-sample-";

        public const string MobileWebsiteSampleRepositoryPrefix = "mobilewebsite-sample-";

        /// <summary>
        /// When a sample name becomes a label, each of these is replaced by the default delimiter,
        /// e.g. geo-location becomes geo location.
        /// </summary>
        public const string SampleRepositoryDelimiter = "-";

        public const string DefaultRepositoryDelimiter = " ";

        /// <summary>
        /// Yields ^(sample-|nativescript-sample-) with case ignored; a name starting with the
        /// mobile website prefix is not matched and keeps its prefix.
        /// </summary>
        public static readonly Regex SampleRepositoryPrefixRegex = new Regex(string.Format(@"^({0}|{1})", CordovaSampleRepositoryPrefix, NativeScriptSampleRepositoryPrefix), RegexOptions.IgnoreCase);

        /// <summary>
        /// Paths use the WPF /Assembly;component/ form, so each PNG must be built into this
        /// module's assembly as a resource under Resources.
        /// </summary>
        public const string AddedImageUrl = @"/Telerik.BlackDragon.Client.Modules.VersionControl;component/Resources/AddedStatus.png";

        public const string ModifiedImageUrl = @"/Telerik.BlackDragon.Client.Modules.VersionControl;component/Resources/ModifiedStatus.png";

        public const string DeletedImageUrl = @"/Telerik.BlackDragon.Client.Modules.VersionControl;component/Resources/DeletedStatus.png";

        public const string RenamedImageUrl = @"/Telerik.BlackDragon.Client.Modules.VersionControl;component/Resources/RenamedStatus.png";

        public const string YoursImageUrl = @"/Telerik.BlackDragon.Client.Modules.VersionControl;component/Resources/YoursVersion.png";

        public const string TheirsImageUrl = @"/Telerik.BlackDragon.Client.Modules.VersionControl;component/Resources/TheirsVersion.png";

        public const string ConflictImageUrl = @"/Telerik.BlackDragon.Client.Modules.VersionControl;component/Resources/ConflictStatus.png";

        /// <summary>
        /// The generic images are what RepositoryHelper returns for any host without its own icon.
        /// </summary>
        public const string GenericGitImageUrl = @"/Telerik.BlackDragon.Client.Modules.VersionControl;component/Resources/GenericGit.png";

        public const string GenericGitActiveImageUrl = @"/Telerik.BlackDragon.Client.Modules.VersionControl;component/Resources/GenericGitActive.png";

        public const string GitHubImageUrl = @"/Telerik.BlackDragon.Client.Modules.VersionControl;component/Resources/GitHub.png";

        public const string GitHubActiveImageUrl = @"/Telerik.BlackDragon.Client.Modules.VersionControl;component/Resources/GitHubActive.png";

        public const string BitBucketImageUrl = @"/Telerik.BlackDragon.Client.Modules.VersionControl;component/Resources/BitBucket.png";

        public const string BitBucketActiveImageUrl = @"/Telerik.BlackDragon.Client.Modules.VersionControl;component/Resources/BitBucketActive.png";

        public const string LocalRepositoryImageUrl = @"/Telerik.BlackDragon.Client.Modules.VersionControl;component/Resources/LocalRepository.png";

        public const string LocalRepositoryActiveImageUrl = @"/Telerik.BlackDragon.Client.Modules.VersionControl;component/Resources/LocalRepositoryActive.png";

        /// <summary>
        /// A name matches when it does not start with build- or a slash; contains no .., /., //, @{
        /// or backslash; has no space, DEL, ~, ^, :, ?, * or [; and does not end with .lock, a
        /// slash or a dot. The first character class also accepts slashes, so feature/login matches
        /// while build-42, a..b and topic.lock do not.
        /// </summary>
        public const string GitBranchNameRegex = @"^(?!build-|/|.*([/.]\.|//|@\{|\\))[^\040\177 ~^:?*[]+(/[^\040\177 ~^:?*[])*(?<!\.lock|[/.])$";
    }
}
