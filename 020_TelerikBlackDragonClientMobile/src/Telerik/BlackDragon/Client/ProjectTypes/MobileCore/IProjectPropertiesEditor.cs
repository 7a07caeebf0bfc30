/*
 * A document-bound project properties editor that reports validation errors and raises dirty-state
 * changes. It exposes its UI element and can take focus and save asynchronously.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Documents;

namespace Telerik.BlackDragon.Client.ProjectTypes.MobileCore
{
    public interface IProjectPropertiesEditor : INotifyDataErrorInfo
    {
        event EventHandler<EventArgs<bool>> IsDirtyChanged;

        IDocument Document { get; set; }

        object Element { get; }

        void Focus();

        Task Save();
    }
}
