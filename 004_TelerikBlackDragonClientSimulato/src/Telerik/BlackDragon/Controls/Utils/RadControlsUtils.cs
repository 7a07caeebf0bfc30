namespace Telerik.BlackDragon.Controls.Utils
{
    /// <summary>
    /// Start-up settings of the control library.
    /// </summary>
    public static class RadControlsUtils
    {
        /// <summary>
        /// The control library this build uses (the stand-in in stubs/) has no trial check, so there is
        /// nothing to turn off; no check of the real library is bypassed here.
        /// </summary>
        public static void DisableRadControlsTrialCheck()
        {
        }
    }
}
