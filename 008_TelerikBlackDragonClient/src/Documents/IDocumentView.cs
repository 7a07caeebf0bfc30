/*
 * A view that shows a document and exposes that document.
 */
using System;
using System.ComponentModel;

namespace Telerik.BlackDragon.Client.Documents
{
    public interface IDocumentView : IView, INotifyPropertyChanged, IDisposable
    {
        IDocument Document { get; }
    }
}
