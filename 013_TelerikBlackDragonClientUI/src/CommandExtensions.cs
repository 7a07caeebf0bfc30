/*
 * Extension that wraps a command model Command in a UICommandWrapper through
 * UICommandWrapper.Create.
 */
using Telerik.BlackDragon.Client.CommandModel;

namespace Telerik.BlackDragon.Client.UI
{
    public static class CommandExtensions
    {
        public static UICommandWrapper ToUICommand(this Command command)
        {
            return UICommandWrapper.Create(command);
        }
    }
}
