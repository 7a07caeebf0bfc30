/*
 * Settable data holder for a built package: its format, its path and its local contents.
 */
namespace Telerik.BlackDragon.Client.Mobile
{
    using Telerik.BlackDragon.Common.IO;

    public class PackageBuildResult
    {
        public string Format { get; set; }

        public string PackagePath { get; set; }

        public IFileContents LocalPackageContents { get; set; }
    }
}
