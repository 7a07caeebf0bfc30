/*
 * Pairs a command's metadata with the Cancel flag inherited from CancelEventArgs.
 */
using System.ComponentModel;

namespace Telerik.BlackDragon.Client.CommandModel
{
    public class CancelCommandEventArgs : CancelEventArgs
    {
        public ICommandMetadata Metadata { get; private set; }

        public CancelCommandEventArgs(ICommandMetadata metadata)
        {
            this.Metadata = metadata;
        }
    }
}
