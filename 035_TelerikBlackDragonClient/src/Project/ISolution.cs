/*
 * Declares the solution contract: a container of solution items that also raises solution and
 * document item events. It exposes a service provider, an app id and a name. It also has a
 * settable startup project, an active build configuration and a lifecycle state, and operations to
 * look up, rename and close items.
 */
using System;
using System.Collections.Generic;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Project
{
    public interface ISolution : ISolutionItemContainer, ISolutionEventSource, IDocumentItemEventSource
    {
        IServiceProvider ServiceProvider { get; }

        new IEnumerable<ISolutionItem> Items { get; }

        string AppId { get; }

        string Name { get; }

        IProject StartUpProject { get; set; }

        string ActiveBuildConfiguration { get; set; }

        SolutionState State { get; set; }

        bool TryGetItem<T>(FileSystemReference reference, out T item) where T : ISolutionItem;

        void Close();

        void RenameSolutionItem(ISolutionItem solutionItem, FileSystemReference newReference);

        void NotifyDocumentOpening(DocumentOpeningEventArgs args);
    }
}
