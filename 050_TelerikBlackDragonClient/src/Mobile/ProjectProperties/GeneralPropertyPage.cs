/*
 * Defines the General page of a mobile project's property dialog. On Apply it runs the base apply,
 * then gets the project context for the page's project node and asks a save handler for that
 * context to save it. The save handler factory comes from the service locator lazily: it is
 * resolved on the first Apply, not at construction, and reused afterwards.
 */
using System;
using System.ComponentModel.Composition;
using System.Runtime.InteropServices;
using Telerik.BlackDragon.Client.Mobile.Core.UI.Services;
using Telerik.BlackDragon.Client.Mobile.ProjectProperties.Views;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Common.ServiceLocation;

namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties
{
    [Guid(Guid)]
    public class GeneralPropertyPage : MobileProjectPropertyPageBase<GeneralPropertyPageView>
    {
        public const string Guid = "3F1011CD-F5C3-4950-A894-6C4E945798B3"; 

        private readonly Lazy<IProjectPropertiesSaveHandlerFactory> projectPropertiesSaveHandlerFactory;

        public GeneralPropertyPage()
        {
            this.projectPropertiesSaveHandlerFactory = new Lazy<IProjectPropertiesSaveHandlerFactory>(() => ServiceLocator.Current.GetInstance<IProjectPropertiesSaveHandlerFactory>());
        }

        public override string Name
        {
            get
            {
                return "General";
            }
        }

        public override void Apply()
        {
            // The base apply runs first, so whatever it commits is already in place before the
            // save is started.
            base.Apply();

            IProjectContext projectContext = this.ProjectPropertiesContextFactory.GetContext(this.ProjectNode);
            this.projectPropertiesSaveHandlerFactory.Value.GetSaveHandler(projectContext).SaveAsync();
        }
    }
}
