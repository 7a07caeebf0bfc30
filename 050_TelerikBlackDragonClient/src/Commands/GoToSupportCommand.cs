/*
 * Hidden menu command, gated by the EngageWithSupport feature, that opens the support address with
 * Process.Start and so with the system's default handler.
 */
using System.Diagnostics;
using Telerik.BlackDragon.Client.ComponentModel;

namespace Telerik.BlackDragon.Client.Commands
{
    using CommandModel;

    [MenuCommand(312, VisibilityBehavior = InteractionItemVisibilityBehavior.Hidden), Feature(FeatureId = "EngageWithSupport")]
    internal class GoToSupportCommand : MenuCommandBase
    {
        public override void Execute()
        {
            Process.Start("http://www.vendor.example/support");
        }
    }
}
