/*
 * Shows dialogs under an owner ID in three ways: with no result, with a nullable result, or as a
 * task of that result. It also lists the open dialogs.
 */
namespace Telerik.BlackDragon.Client
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public interface IDialogService
    {
        IEnumerable<IDialog> OpenDialogs { get; }

        bool IsOpen(IDialog dialog);

        void Show(IDialog dialog, string ownerID);

        bool? ShowDialog(IDialog dialog, string ownerID);

        Task<bool?> ShowDialogAsync(IDialog dialog, string ownerID);
    }
}
