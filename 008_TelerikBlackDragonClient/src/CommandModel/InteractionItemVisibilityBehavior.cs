namespace Telerik.BlackDragon.Client.CommandModel
{
    /// <summary>
    /// Visible always shows the item; Hidden and HideDisabled show it only while it can execute.
    /// </summary>
    public enum InteractionItemVisibilityBehavior
    {
        Visible,
        Hidden,
        HideDisabled,
    }
}
