/*
 * Sends a feature-usage event to the analytics service for each menu command whose metadata opts
 * into tracking. It does this by subscribing to the command service's execution event when
 * composition creates it.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Analytics
{
    public class CommandExecutionTrackingController : IController
    {
        private readonly IAnalyticsService analyticsService;

        [ImportingConstructor]
        public CommandExecutionTrackingController(MenuCommandService commandService, IAnalyticsService analyticsService)
        {
            this.analyticsService = analyticsService;

            commandService.CommandExecuted += this.OnCommandExecuted;
        }

        /// <summary>
        /// Uses the metadata's track category and identifier. Commands whose TrackUsage is false
        /// are ignored.
        /// </summary>
        private void OnCommandExecuted(object sender, MenuCommandEventArgs e)
        {
            if (e.Metadata.TrackUsage)
            {
                this.analyticsService.TrackFeatureUsageAsync(e.Metadata.TrackCategory, e.Metadata.Identifier);
            }
        }
    }
}
