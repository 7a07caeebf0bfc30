/*
 * Carries the app key and data type id used to fill portal page URLs.
 */
using System;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive
{
    public class AppPortalPageRouteData
    {
        public string AppId { get; set; }

        public Guid DataTypeId { get; set; }
    }
}
