/*
 * Observable view of one solution: name, app id, application type, a collection of interactable
 * icons, and a pinned flag callers can change.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Services
{
    public interface ISolutionModel : INotifyPropertyChanged
    {
        ICollection<IInteractable> Icons { get; }

        string Name { get; }

        string AppId { get; }

        ApplicationType Type { get; }

        bool IsPinned { get; set; }
    }
}
