using Telerik.BlackDragon.Client.ComponentModel;

namespace Telerik.BlackDragon.Client.MagicBox
{
    /// <summary>
    /// The group a magic box item is listed under.
    /// </summary>
    public interface IMagicBoxInteractionCategory : IInteractable
    {
    }
}
