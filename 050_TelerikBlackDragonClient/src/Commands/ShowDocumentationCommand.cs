/*
 * Menu command that asks the documentation links service for the "AppBuilder" link and opens it
 * with Process.Start; it has no feature gate and no hidden visibility behavior.
 */
using System.ComponentModel.Composition;
using System.Diagnostics;
using Telerik.BlackDragon.Client.Documentation;

namespace Telerik.BlackDragon.Client.Commands
{
    using CommandModel;

    [MenuCommand(309)]
    internal class ShowDocumentationCommand : MenuCommandBase
    {
        [Import]
        public IDocumentationLinksService DocumentationLinksService { get; set; }

        public override void Execute()
        {
            Process.Start(this.DocumentationLinksService.GetLink("AppBuilder"));
        }
    }
}
