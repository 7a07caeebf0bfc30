/*
 * Lists the names of the device's abstract Unix sockets. It runs a shell command over adb that
 * prints the kernel's Unix socket table, then takes the path column of each line. If the command
 * fails, a warning is logged and whatever lines were received are still parsed, possibly none.
 * Callers therefore get a set that may be empty rather than an exception.
 */
using Telerik.BlackDragon.Client.Mobile.MadBee;
using System.Collections.Generic;
using System;

namespace Telerik.BlackDragon.Client.Mobile.Android.WebInspector
{
    using IDevice = Telerik.BlackDragon.Client.Mobile.MadBee.IDevice;
    internal class SocketsProvider : ISocketsProvider
    {
        private const string ListAllSocketsCommand = "cat /proc/net/unix";
        private readonly IAdbHelper adbHelper;
        private readonly IDevice device;

        public SocketsProvider(IDevice device, IAdbHelper adbHelper)
        {
            this.device = device;
            this.adbHelper = adbHelper;
        }

        public ISet<string> GetAllSocketNames()
        {
            var socketNames = new HashSet<string>();
            var receiver = new CommandOutputReceiver();
            try
            {
                this.adbHelper.ExecuteRemoteCommand(
                    AndroidDebugBridge.SocketAddress,
                    SocketsProvider.ListAllSocketsCommand,
                    this.device,
                    receiver,
                    () => false);
            }
            catch (Exception e)
            {
                Log.w(AndroidWebInspectorImplementation.Tag, e);
            }

            foreach (var line in receiver.Lines)
            {
                // Columns are separated by runs of spaces, and the path is the eighth column.
                // Abstract sockets show it with a leading '@'. Example: "0000: 00000002 00000000
                // 00010000 0001 01 12345 @example_devtools_remote" yields
                // "example_devtools_remote". The header line has eight tokens, but its eighth is
                // "Path", so it is skipped, as are lines without a path.
                var relevantComponents = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (relevantComponents.Length >= 8 && relevantComponents[7].Length >= 1 && relevantComponents[7][0] == '@')
                {
                    // The set collapses names that appear on more than one line.
                    socketNames.Add(relevantComponents[7].Substring(1));
                }
            }

            return socketNames;
        }
    }
}
