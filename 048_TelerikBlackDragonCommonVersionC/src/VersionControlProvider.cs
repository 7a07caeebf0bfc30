/*
 * Abstract base for version control providers that wraps an IVersionControlContext. It exposes the
 * user's name, email, home path and root path from that context, and derived classes use the two
 * helpers to build paths relative to the home or root folder.
 */
namespace Telerik.BlackDragon.Common.VersionControl.Providers
{
    using System.IO;

    public abstract class VersionControlProvider
    {
        private readonly IVersionControlContext providerContext;

        public IVersionControlContext ProviderContext { get => this.providerContext; }

        protected string UserName => this.providerContext.UserName;

        protected string UserEmail => this.providerContext.UserEmail;

        protected string HomePath => this.providerContext.HomePath;

        protected string RootPath => this.providerContext.RootPath;

        protected VersionControlProvider(IVersionControlContext providerContext)
        {
            this.providerContext = providerContext;
        }

        /// <summary>
        /// Path.Combine returns filePath unchanged when it is already rooted, ignoring HomePath.
        /// </summary>
        protected string PathFromHome(string filePath) => Path.Combine(this.HomePath, filePath);

        protected string PathFromRoot(string filePath) => Path.Combine(this.RootPath, filePath);
    }
}
