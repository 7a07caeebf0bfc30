/*
 * Holds the outcome of a notification dialog: a button index, a message, and a cancel flag.
 */
namespace Telerik.BlackDragon.Client.Simulator.Sensors
{
    public class NotificationDialogResult
    {
        public bool Canceled { get; private set; }

        public int ButtonIndex { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// This is the only setter for Canceled. Once set it cannot be cleared.
        /// </summary>
        public void SetCanceled()
        {
            this.Canceled = true;
        }
    }
}
