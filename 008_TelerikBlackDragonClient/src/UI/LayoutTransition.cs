/*
 * Animation kinds for switching between layouts: two slides and two fades.
 */
namespace Telerik.BlackDragon.Client.UI
{
    public enum LayoutTransition
    {
        SlideLeftToRight,
        SlideRightToLeft,
        FadeIn,
        FadeOut
    }
}
