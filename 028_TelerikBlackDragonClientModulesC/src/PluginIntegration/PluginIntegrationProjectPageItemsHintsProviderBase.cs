/*
 * Supplies the fixed hint texts shown when a user creates or selects an AppFeedback or Analytics
 * project during plugin integration. The creation hints are the same for every subclass. The
 * selection hints are built once in the constructor, with the location text that each subclass
 * supplies placed in their first sentence.
 */
using System.Collections.Generic;
using System.Linq;

namespace Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration
{
    public abstract class PluginIntegrationProjectPageItemsHintsProviderBase : IPluginIntegrationProjectPageItemsHintsProvider
    {
        public IEnumerable<string> AppFeedbackProjectCreationHints
        {
            get { return appFeedbackProjectCreationHints; }
        }

        public IEnumerable<string> EqatecProjectCreationHints
        {
            get { return eqatecProjectCreationHints; }
        }

        public IEnumerable<string> AppFeedbackProjectSelectionHints
        {
            get { return this.appFeedbackProjectSelectionHints; }
        }

        public IEnumerable<string> EqatecProjectSelectionHints
        {
            get { return this.eqatecProjectSelectionHints; }
        }

        /// <summary>
        /// Read by the base constructor before the subclass constructor body has run, so an
        /// override must not depend on fields the subclass sets in its own constructor.
        /// </summary>
        protected abstract string ProjectSelectionLocation { get; }

        /// <summary>
        /// Instance field initializers run before the constructor body, so each instance gets its
        /// own arrays, and the order of the elements is the order in which the hints are shown.
        /// </summary>
        private readonly string[] appFeedbackProjectCreationHints =
        {
            "You can create a new AppFeedback project that will contain all feedback for your app " + 
                "such as screenshots, bug reports, feature requests, device information, etc",
            "After creating the project, you need to initialize the AppFeedback service in your app " +
                "by manually inserting the provided code snippet in your code."
        };

        private readonly string[] eqatecProjectCreationHints =
        {
            "You can create a new Analytics project that will contain all data captured " + 
                "for your app such as feature use, feature timing, versions, installations, " + 
                "exceptions, user environments, etc.",
            "After creating the project, you need to initialize the Analytics service in your app " + 
                "by manually inserting the provided code snippet in your code."
        };

        /// <summary>
        /// Readonly and filled only in the constructor, because the text needs the abstract
        /// location, which a field initializer cannot read.
        /// </summary>
        private readonly string[] appFeedbackProjectSelectionHints;

        private readonly string[] eqatecProjectSelectionHints;

        public PluginIntegrationProjectPageItemsHintsProviderBase()
        {
            // Only the first hint in each selection array uses the location; for example, if the
            // location were "your workspace", it would read "You can connect your code to any
            // existing AppFeedback project in your workspace."
            this.appFeedbackProjectSelectionHints = new[]
            {
                string.Format("You can connect your code to any existing AppFeedback project in {0}.", this.ProjectSelectionLocation),
                "AppFeedback projects contain all feedback for your app such as screenshots, bug reports, " + 
                    "feature requests, device information, etc.",
                "Existing projects might already contain data from other applications.",
                "After selecting the existing project, you need to initialize the AppFeedback service in your app " +
                    "by manually inserting the provided code snippet in your code."
            };

            this.eqatecProjectSelectionHints = new[]
            {
                string.Format("You can connect your code to any existing Analytics project in {0}.", this.ProjectSelectionLocation),
                "Analytics projects contain all data captured for your data such as feature use, feature timing, " + 
                    "versions, installations, exceptions, user environments, etc.",
                "Existing projects might already contain data from other applications.",
                "After selecting the existing project, you need to initialize the Analytics service in your app " +
                    "by manually inserting the provided code snippet in your code."
            };
        }
    }
}
