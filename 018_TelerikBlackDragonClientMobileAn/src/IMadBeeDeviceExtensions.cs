/*
 * Waits for an Android emulator to finish booting. It runs "getprop dev.bootcomplete" on the
 * device up to 60 times, pausing 3 seconds after each check that does not report completion, which
 * gives about three minutes in all. The same BootCompleteReceiver gathers the output of every
 * check. When the checks run out, the method returns normally and does not throw.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android
{
    using System;
    using System.Threading.Tasks;
    using MadBee;

    public static class IMadBeeDeviceExtensions
    {
        private const int BootCompletedChecks = 60;

        private static readonly TimeSpan intervalBetweenBookCompletedChecks = TimeSpan.FromSeconds(3);

        public static async Task WaitForEmulatorBootToComplete(this IDevice device)
        {
            BootCompleteReceiver bootListener;
            // Only emulators are polled. Calling this on a physical device throws before any
            // command is sent.
            if (!device.IsEmulator)
            {
                throw new InvalidOperationException("This operation can not be executed on non-emulated device");
            }

            bootListener = new BootCompleteReceiver();
            for (int i = 0; i < BootCompletedChecks; i++)
            {
                CheckIfEmulatorBootCompleted(device, bootListener);
                if (bootListener.IsBootCompleted)
                {
                    return;
                }
                await Task.Delay(IMadBeeDeviceExtensions.intervalBetweenBookCompletedChecks);
            }
        }

        private static void CheckIfEmulatorBootCompleted(this IDevice device, BootCompleteReceiver bootListener)
        {
            const string getEmulatorBootCompleteCommand = "getprop dev.bootcomplete";
            // Errors from the shell command are swallowed, so one failed check only costs a single
            // attempt and the polling goes on.
            try
            {
                device.ExecuteShellCommand(getEmulatorBootCompleteCommand, bootListener);
            }
            catch
            {
            }
        }
    }
}
