/*
 * Identifies one item inside a project by type and identifier; the remote variant adds a URL.
 */
namespace Telerik.BlackDragon.Common.Data
{
    public class ProjectItemInfo
    {
        public ProjectInfo Project { get; set; }

        public string Type { get; set; }

        public string Identifier { get; set; }

        /// <summary>
        /// Returns just the identifier, which is null when it has not been set.
        /// </summary>
        public override string ToString()
        {
            return this.Identifier;
        }
    }

    public class RemoteProjectItemInfo : ProjectItemInfo
    {
        public string Url { get; set; }
    }
}
