/*
 * Supplies a debugging frontend's location prefix, its startup address and the relative paths for
 * its resources and additional files.
 */
namespace Telerik.BlackDragon.Client.Mobile.WebInspector
{
    public interface IDebuggableFrontendLocationProvider
    {
        string LocationPrefix { get; }

        string FrontendStartupAddress { get; }

        string ResourcesRelativePath { get; }

        string AdditionalFilesRelativePath { get; }
    }
}
