/*
 * Declares the events a solution raises when items are added, removed or renamed, when the
 * solution itself is renamed, and when the startup project or active build configuration changes.
 */
using System;
using Telerik.BlackDragon.Common;

namespace Telerik.BlackDragon.Client.Project
{
    public interface ISolutionEventSource
    {
        event EventHandler<EventArgs<ISolutionItem>> SolutionItemAdded;

        event EventHandler<EventArgs<ISolutionItem>> SolutionItemRemoved;

        event EventHandler StartUpProjectChanged;

        event EventHandler ActiveBuildConfigurationChanged;

        event EventHandler<SolutionItemRenamedEventArgs> SolutionItemRenamed;

        event EventHandler<SolutionRenamedEventArgs> SolutionRenamed;
    }
}
