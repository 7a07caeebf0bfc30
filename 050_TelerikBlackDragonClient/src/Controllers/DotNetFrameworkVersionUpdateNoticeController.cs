/*
 * Fills in the localized title and message resources that the base update-notice controller shows.
 * All of its behaviour comes from the base class.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Properties;

namespace Telerik.BlackDragon.Client.Controllers
{
    public class DotNetFrameworkVersionUpdateNoticeController : DotNetFrameworkVersionUpdateNoticeControllerBase, IController
    {
        protected override string NotificationTitle
        {
            get { return Resources.UpdateNetFrameworkTitle; }
        }

        protected override string NotificationMessage
        {
            get { return Resources.UpdateNetFrameworkMessage; }
        }
    }
}
