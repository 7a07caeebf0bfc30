/*
 * Contract for a dialog with an ID, title, modal flag and data context. It raises Opening, a
 * cancellable Closing and a Closed event that carries a nullable bool. Its On methods let callers
 * raise those three events.
 */
namespace Telerik.BlackDragon.Client
{
    using System;
    using System.ComponentModel;

    public interface IDialog
    {
        event EventHandler Opening;

        event EventHandler<CancelEventArgs> Closing;

        event EventHandler<EventArgs<bool?>> Closed;

        string ID { get; }

        string Title { get; set; }

        bool IsModal { get; set; }

        object DataContext { get; set; }

        bool Focus();

        void Close();

        void Close(bool? dialogResult);

        void OnOpening(EventArgs eventArgs);

        void OnClosing(CancelEventArgs eventArgs);

        void OnClosed(EventArgs<bool?> eventArgs);
    }
}
