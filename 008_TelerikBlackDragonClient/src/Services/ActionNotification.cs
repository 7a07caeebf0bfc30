/*
 * A notification that runs a caller-supplied action when it is navigated to.
 */
using System;
using Telerik.BlackDragon.Client.Core;

namespace Telerik.BlackDragon.Client.Services
{
    public class ActionNotification : Notification
    {
        private readonly Action navigateAction;

        /// <summary>
        /// Navigation is available only when an action was given, so a null action makes
        /// CanNavigate false.
        /// </summary>
        public override bool CanNavigate { get { return navigateAction != null; } }

        public ActionNotification(string title, string content, NotificationImage image, Action navigateAction)
            : base(title, content, image)
        {
            this.navigateAction = navigateAction;
        }

        public override void Navigate()
        {
            // This guard makes Navigate do nothing when there is no action.
            if (this.CanNavigate)
            {
                this.navigateAction();
            }
        }
    }
}
