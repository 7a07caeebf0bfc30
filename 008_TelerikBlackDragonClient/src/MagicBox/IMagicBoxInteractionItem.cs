/*
 * An executable magic box entry with a category. CanExecute says whether it can run now, and
 * CanExecuteChanged fires when that may have changed.
 */
using System;

using Telerik.BlackDragon.Client.ComponentModel;

namespace Telerik.BlackDragon.Client.MagicBox
{
    public interface IMagicBoxInteractionItem : IInteractable
    {
        event EventHandler CanExecuteChanged;
        IMagicBoxInteractionCategory Category { get; }
        bool CanExecute { get; }
        void Execute();
    }
}
