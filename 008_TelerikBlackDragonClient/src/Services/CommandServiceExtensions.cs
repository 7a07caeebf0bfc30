namespace Telerik.BlackDragon.Client.Services
{
    using System.Linq;

    using Telerik.BlackDragon.Client.CommandModel;

    /// <summary>
    /// Provides additional methods for the <see cref="ICommandService"/> interface.
    /// </summary>
    public static class CommandServiceExtensions
    {
        #region Public Methods and Operators

        /// <summary>
        /// Indicates whether the service contains command with the provided name.
        /// </summary>
        /// <param name="service"> The service to process. </param>
        /// <param name="identifier"> The name to search for in the service. </param>
        /// <returns> Indication whether there is command with the provided name. </returns>
        public static bool ContainsCommand(this ICommandService service, string identifier)
        {
            // String == is ordinal and case-sensitive; a null identifier matches commands whose
            // Identifier is null.
            return service.Commands.Any(command => command.Identifier == identifier);
        }

        /// <summary>
        /// Indicates whether the service contains command group with the provided name.
        /// </summary>
        /// <param name="service"> The service to process. </param>
        /// <param name="identifier"> The name to search for in the service. </param>
        /// <returns> Indication whether there is command group with the provided name. </returns>
        public static bool ContainsCommandGroup(this ICommandService service, string identifier)
        {
            // Same ordinal, case-sensitive match as ContainsCommand, applied to command groups.
            return service.CommandGroups.Any(group => group.Identifier == identifier);
        }

        /// <summary>
        /// Gets a command with the given identifier from the service.
        /// </summary>
        /// <param name="service"> The service to process. </param>
        /// <param name="identifier"> The identifier of the command to search for. </param>
        /// <returns> Command with the provided identifier or null if there is no such command. </returns>
        public static Command GetCommand(this ICommandService service, string identifier)
        {
            // Returns the first match when several commands share the identifier, and null when
            // none does, so it agrees with ContainsCommand.
            return service.Commands.FirstOrDefault(command => command.Identifier == identifier);
        }

        /// <summary>
        /// Gets a command group with the given identifier from the service.
        /// </summary>
        /// <param name="service"> The service to process. </param>
        /// <param name="identifier"> The identifier of the command group to search for. </param>
        /// <returns> Command group with the provided identifier or null if there is no such command group. </returns>
        public static CommandGroup GetCommandGroup(this ICommandService service, string identifier)
        {
            // Returns the first matching group or null, using the same comparison as
            // ContainsCommandGroup.
            return service.CommandGroups.FirstOrDefault(group => group.Identifier == identifier);
        }

        #endregion
    }
}
