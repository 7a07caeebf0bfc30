/*
 * Immutable implementation of IVersionControlContext. The constructor stores the user name, email,
 * home path and root path, and each property returns its stored value unchanged. No argument is
 * checked, so null or empty strings pass through exactly as given.
 */
namespace Telerik.BlackDragon.Common.VersionControl.Providers
{
    public class VersionControlContext : IVersionControlContext
    {
        private readonly string userName;
        private readonly string userEmail;
        private readonly string homePath;
        private readonly string rootPath;

        public string UserName
        {
            get
            {
                return this.userName;
            }
        }

        public string UserEmail
        {
            get
            {
                return this.userEmail;
            }
        }

        public string HomePath
        {
            get
            {
                return this.homePath;
            }
        }

        public string RootPath
        {
            get
            {
                return this.rootPath;
            }
        }

        /// <summary>
        /// Arguments come in the order name, email, home path, root path; all four are strings, so
        /// swapping two of them still compiles.
        /// </summary>
        public VersionControlContext(string userName, string userEmail, string homePath, string rootPath)
        {
            this.userName = userName;
            this.userEmail = userEmail;
            this.homePath = homePath;
            this.rootPath = rootPath;
        }
    }
}
