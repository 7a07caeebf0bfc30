namespace Telerik.BlackDragon.Client.CommandModel
{
    /// <summary>
    /// Visible always shows the item, Hidden never does, and HideDisabled hides it while it is
    /// disabled.
    /// </summary>
    public enum InteractionItemVisibilityBehavior
    {
        Visible,
        Hidden,
        HideDisabled,
    }
}
