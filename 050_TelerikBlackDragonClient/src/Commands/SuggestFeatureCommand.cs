/*
 * Hidden menu command, gated by the SuggestFeature feature, that opens the feedback address with
 * Process.Start and so with the system's default handler.
 */
using System.Diagnostics;
using Telerik.BlackDragon.Client.ComponentModel;

namespace Telerik.BlackDragon.Client.Commands
{
    using CommandModel;

    [MenuCommand(310, VisibilityBehavior = InteractionItemVisibilityBehavior.Hidden), Feature(FeatureId = "SuggestFeature")]
    internal class SuggestFeatureCommand : MenuCommandBase
    {
        public override void Execute()
        {
            Process.Start("http://feedback.vendor.example/project");
        }
    }
}
