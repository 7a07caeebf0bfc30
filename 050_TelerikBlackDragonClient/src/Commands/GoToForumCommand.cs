/*
 * Hidden menu command, gated by the GoToForums feature, that opens the forum address with
 * Process.Start and so with the system's default handler.
 */
using System.Diagnostics;
using Telerik.BlackDragon.Client.ComponentModel;

namespace Telerik.BlackDragon.Client.Commands
{
    using CommandModel;

    [Feature(FeatureId = "GoToForums")]
    [MenuCommand(311, VisibilityBehavior = InteractionItemVisibilityBehavior.Hidden)]
    internal class GoToForumCommand : MenuCommandBase
    {
        public override void Execute()
        {
            Process.Start("http://www.vendor.example/forums");
        }
    }
}
