namespace Telerik.BlackDragon.Controls.Utils
{
    /// <summary>
    /// Start-up settings of the control library.
    /// </summary>
    public static class RadControlsUtils
    {
        /// <summary>
        /// Turns nothing off: the control library's licence check (TelerikLicense.Verify) stays in force.
        /// </summary>
        public static void DisableRadControlsTrialCheck()
        {
        }
    }
}
