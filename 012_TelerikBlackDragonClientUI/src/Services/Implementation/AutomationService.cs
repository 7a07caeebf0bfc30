/*
 * Exported as the IAutomationService, it gathers every IAutomationPropertiesProvider through MEF
 * and, for a target element, runs each provider that accepts the target and context.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using Telerik.BlackDragon.Client.UI.Services;
using Telerik.BlackDragon.Common;
using System.Linq;

namespace Telerik.BlackDragon.Client.UI.Services.Implementation
{
    [Export(typeof(IAutomationService))]
    public class AutomationService : IAutomationService
    {
        /// <summary>
        /// AllowRecomposition lets the container replace this set when providers are added or
        /// removed after composition.
        /// </summary>
        [ImportMany(AllowRecomposition = true)]
        public IEnumerable<IAutomationPropertiesProvider> ImportedProviders
        {
            get;
            set;
        }

        public void ApplyAutomationProperties(DependencyObject target, object context)
        {
            Argument.MustNotBeNull(target, "target");

            // Filtering is redone on each call, and several providers may apply in enumeration
            // order; if none matches, nothing changes, and context is passed through unchecked.
            foreach (var provider in ImportedProviders.Where(p => p.CanApply(target, context)))
                provider.Apply(target, context);
        }
    }
}
