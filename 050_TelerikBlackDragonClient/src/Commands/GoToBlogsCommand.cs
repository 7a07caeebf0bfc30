/*
 * Hidden menu command, gated by the GoToBlogs feature, that opens the blog address with
 * Process.Start and so with the system's default handler.
 */
using System.Diagnostics;
using Telerik.BlackDragon.Client.ComponentModel;

namespace Telerik.BlackDragon.Client.Commands
{
    using CommandModel;

    [MenuCommand(313, VisibilityBehavior = InteractionItemVisibilityBehavior.Hidden), Feature(FeatureId = "GoToBlogs")]
    internal class GoToBlogsCommand : MenuCommandBase
    {
        public override void Execute()
        {
            Process.Start("http://blogs.vendor.example/posts");
        }
    }
}
