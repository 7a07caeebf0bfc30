/*
 * Wraps a menu command's numeric id from its metadata in a Visual Studio CommandID, always under
 * one fixed command set Guid.
 */
using Telerik.BlackDragon.Client.Identifiers;
using System.ComponentModel.Design;

namespace Telerik.BlackDragon.Client.Commands
{
    public static class MenuCommandMetadataExtensions
    {
        public static CommandID GetCommandId(this IMenuCommandMetadata commandMetadata)
        {
            return new CommandID(WelmelinMenuIdentifiers.SelnoRexCommandSet, commandMetadata.CommandId);
        }
    }
}
