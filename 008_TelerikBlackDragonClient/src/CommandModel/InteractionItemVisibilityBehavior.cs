namespace Telerik.BlackDragon.Client.CommandModel
{
    /// <summary>
    /// Visible always shows the item, and HideDisabled hides it while it is disabled. Hidden does so in the package's
    /// menus (the commands tagged Hidden show only while they can execute) and keeps the item out of 013's command models.
    /// </summary>
    public enum InteractionItemVisibilityBehavior
    {
        Visible,
        Hidden,
        HideDisabled,
    }
}
