namespace Telerik.BlackDragon.Client.CommandModel
{
    /// <summary>
    /// Export contract type for command groups, which are declared on fields rather than as
    /// classes.
    /// </summary>
    public sealed class CommandGroupDefinition
    {
        // NOTE: class serves as an export marker
    }
}
