/*
 * Ends the analytics session when the application exits or a user logs in or out. The constructor
 * hooks the exit event, and the recomposable import setter keeps login and logout handlers
 * attached to whichever authentication service is current, possibly none. Each of these events
 * routes to CloseSession, which tells the analytics service to dispose its monitor.
 */
using System;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Analytics
{
    internal class AnalyticsController : IController
    {
        private readonly IAnalyticsService analyticsService;
        private IAuthenticationService authenticationService;

        [ImportingConstructor]
        public AnalyticsController(IApplicationService applicationService, IAnalyticsService analyticsService)
        {
            this.analyticsService = analyticsService;

            applicationService.Exited += this.CloseSession;
        }

        [Import(AllowDefault = true, AllowRecomposition = true)]
        public IAuthenticationService AuthenticationService
        {
            set
            {
                if (this.authenticationService != value)
                {
                    // Detaching from the old instance first keeps a replaced service from still
                    // closing sessions through this controller.
                    if (this.authenticationService != null)
                    {
                        this.authenticationService.LoggedIn -= this.CloseSession;
                        this.authenticationService.LoggedOut -= this.CloseSession;
                    }

                    this.authenticationService = value;

                    if (this.authenticationService != null)
                    {
                        this.authenticationService.LoggedIn += this.CloseSession;
                        this.authenticationService.LoggedOut += this.CloseSession;
                    }
                }
            }
        }

        private void CloseSession(object sender, EventArgs eventArgs)
        {
            this.analyticsService.CloseSession();
        }
    }
}
