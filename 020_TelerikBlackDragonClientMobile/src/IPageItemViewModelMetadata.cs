/*
 * Orderable, identifiable metadata for a page item: name, description, image name, information and
 * documentation links, and a titled list of hints.
 */
using System.Collections.Generic;
using Telerik.BlackDragon.Client.ComponentModel;

namespace Telerik.BlackDragon.Client.Mobile
{
    public interface IPageItemViewModelMetadata : IOrderable, IIdentifiable
    {
        string Name { get; }

        string HintsTitle { get; }

        string Description { get; }

        string InformationUri { get; }

        string DocumentationPath { get; }

        string ImageName { get; }

        IEnumerable<string> Hints { get; }
    }
}
