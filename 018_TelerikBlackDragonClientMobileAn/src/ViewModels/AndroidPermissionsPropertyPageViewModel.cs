/*
 * Lets the user edit the project's Android permissions as an enum-backed list. The enabled values
 * are read from the project metadata, and on save the checked ones are written back.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android.ViewModels
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AndroidPermissionsPropertyPageViewModel : EnumValuePropertyPageViewModelBase<AndroidPermission>
    {
        public override string Header
        {
            get { return "Permissions"; }
        }

        public override void SaveProjectProperties()
        {
            // When nothing is checked, the stored permissions are cleared rather than written as
            // an empty list.
            if (this.EnabledItems.Any())
            {
                // Value.Value unwraps each item view model to the AndroidPermission it stands for.
                this.ProjectMetadata.SetAndroidPermissions(this.EnabledItems.Select(viewModel => viewModel.Value.Value));
            }
            else
            {
                this.ProjectMetadata.ClearAndroidPermissions();
            }
        }

        protected override IEnumerable<AndroidPermission> GetEnabledEnumValues()
        {
            return this.ProjectMetadata.GetAndroidPermissions();
        }
    }
}
