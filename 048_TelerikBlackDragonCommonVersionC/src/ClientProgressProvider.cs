/*
 * Supplies fixed tables that map progress task names to display steps and weights: one table for
 * sending objects and one for receiving them. Each static provider instance wraps one shared
 * table. Push uses the send table, while Clone, Fetch, Pull and Delete use the receive table.
 * Lookups ignore case, and names missing from a table yield false, so the monitor skips them.
 */
namespace Telerik.BlackDragon.Common.VersionControl.Providers
{
    using System;
    using System.Collections.Generic;

    internal class ClientProgressProvider : IProgressProvider
    {
        /// <summary>
        /// Weights add up to 1.0 (four steps at 0.1, then 0.2 and 0.4), and each key equals its
        /// display name.
        /// </summary>
        private static readonly IDictionary<string, ProgressStep> sendSteps = new Dictionary<string, ProgressStep>(StringComparer.OrdinalIgnoreCase)
        {
           { "Opening connection", new ProgressStep("Opening connection", 0.1) },
           { "Counting objects", new ProgressStep("Counting objects", 0.1) },
           { "Finding sources", new ProgressStep("Finding sources", 0.1) },
           { "Getting sizes", new ProgressStep("Getting sizes", 0.1) },
           { "Compressing objects", new ProgressStep("Compressing objects", 0.2) },
           { "Writing objects", new ProgressStep("Writing objects", 0.4) }
        };

        /// <summary>
        /// Keys with a "remote:" prefix map to a display name without it. Weights add up to 1.0
        /// (0.1 + 0.1 + 0.6 + 0.1 + 0.1).
        /// </summary>
        private static readonly IDictionary<string, ProgressStep> receiveSteps = new Dictionary<string, ProgressStep>(StringComparer.OrdinalIgnoreCase)
        {
           { "remote:Counting objects", new ProgressStep("Counting objects", 0.1) },
           { "remote:Compressing objects", new ProgressStep("Compressing objects", 0.1) },
           { "Receiving objects", new ProgressStep("Receiving objects", 0.6) },
           { "Resolving deltas", new ProgressStep("Resolving deltas", 0.1) },
           { "Updating references", new ProgressStep("Updating references", 0.1) }
        };

        /// <summary>
        /// Static initializers run in textual order, so the tables above are already built when
        /// these instances capture them; moving these lines above the tables would store null.
        /// </summary>
        public static readonly IProgressProvider Clone = new ClientProgressProvider(receiveSteps);
        public static readonly IProgressProvider Fetch = new ClientProgressProvider(receiveSteps);
        public static readonly IProgressProvider Push = new ClientProgressProvider(sendSteps);
        public static readonly IProgressProvider Pull = new ClientProgressProvider(receiveSteps);
        public static readonly IProgressProvider Delete = new ClientProgressProvider(receiveSteps);

        private readonly IDictionary<string, ProgressStep> progressSteps;

        /// <summary>
        /// Private, so only the static instances above exist.
        /// </summary>
        private ClientProgressProvider(IDictionary<string, ProgressStep> progressSteps)
        {
            this.progressSteps = progressSteps;
        }

        /// <summary>
        /// Dictionary.TryGetValue throws ArgumentNullException for a null name; for an unknown name
        /// it returns false and sets the step to null.
        /// </summary>
        public bool TryGetProgressStep(string taskIdentifier, out ProgressStep progressStep)
        {
            return this.progressSteps.TryGetValue(taskIdentifier, out progressStep);
        }
    }
}
