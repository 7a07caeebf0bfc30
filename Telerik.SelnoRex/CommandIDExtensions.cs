using System;
using System.ComponentModel.Design;

namespace Telerik.SelnoRex
{
    public static class CommandIDExtensions
    {
        /// <summary>
        /// True when the command is the one the shell names by group and id.
        /// </summary>
        public static bool IsEqualTo(this CommandID commandId, Guid commandGroup, int id)
        {
            return commandId.Guid == commandGroup && commandId.ID == id;
        }
    }
}
