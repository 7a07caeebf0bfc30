using Telerik.BlackDragon.Client.CommandModel;

namespace Telerik.BlackDragon.Client.MagicBox.Commands
{
    /// <summary>
    /// Serves as adapter between <see cref="CommandGroup"/> and <see cref="IMagicBoxInteractionCategory"/>.
    /// <remarks>
    /// Its purpose is to allow adding <see cref="CommandGroup"/>s to the MagicBox without having to add the 
    /// MagicBox namespace to the Common project, which is the place that command infrastructure should go to
    /// due to the fact that there will be server side commands as well.
    /// </remarks>
    /// </summary>
    internal class CommandGroupAdapter : InteractionItemAdapterBase, IMagicBoxInteractionCategory
    {
        public CommandGroupAdapter(CommandGroup commandGroup)
            : base(commandGroup)
        {
        }
    }
}
