/*
 * A view with an editor element, caption and tooltip. It is told when it is activated, and it can
 * capture and restore its state.
 */
using System;
using System.ComponentModel;

namespace Telerik.BlackDragon.Client.Documents
{
    public interface IView : INotifyPropertyChanged, IDisposable
    {
        object EditorElement { get; }
        string Caption { get; }
        string ToolTip { get; }

        void Activated();
        IViewState GetState();
        void RestoreState(IViewState viewState);
    }
}
