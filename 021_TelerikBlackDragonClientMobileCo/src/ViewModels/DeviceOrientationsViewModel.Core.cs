/*
 * Backs a property page where the user chooses interface orientations as
 * MobileInterfaceOrientations flags. The constructor loads one item per enum value. Once the base
 * class has a project, LoadProjectProperties selects the items whose flags are stored, and
 * SaveProjectProperties writes the selected flags back into project metadata.
 */
using System.Linq;
using System.Windows.Input;

using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Common.Data.MobileService;

using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels
{
	/// <summary>
	/// NonShared gives each importer its own instance, so selections are never shared between
	/// pages.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.NonShared)]
	[Export]
	public class DeviceOrientationsViewModel : PropertyPageViewModelBase<EnumValueViewModel<MobileInterfaceOrientations>>
	{
		private readonly DelegateCommand<EnumValueViewModel<MobileInterfaceOrientations>> orientationsChangedCommand;

		public ICommand OrientationsChangedCommand
		{
			get
			{
                return this.orientationsChangedCommand;
			}
		}

        protected override bool SelectFirstItemOnLoad
        {
            get
            {
                return false;
            }
        }

		public DeviceOrientationsViewModel()
		{
			this.orientationsChangedCommand = new DelegateCommand<EnumValueViewModel<MobileInterfaceOrientations>>(this.OrientationsChanged);
			this.LoadItems(EnumValueViewModel.FromType<MobileInterfaceOrientations>());
		}

		public override void SaveProjectProperties()
		{
			MobileInterfaceOrientations orientations = MobileInterfaceOrientations.None;
			// With nothing selected, None is stored; otherwise the flags are ORed, e.g. selected A
			// and B store A | B. The guard also keeps Aggregate from throwing on an empty
			// sequence.
			if (this.SelectedItems.Count > 0)
			{
                orientations = this.SelectedItems.Select(item => item.Value).Aggregate((p1, p2) => p1 | p2);
			}

			MobileProjectExtensionsProjectProperties.SetMobileInterfaceOrientations(this.ProjectMetadata, orientations);
		}

        protected override void LoadProjectProperties()
        {
            MobileInterfaceOrientations orientations = MobileProjectExtensionsProjectProperties.GetMobileInterfaceOrientations(this.ProjectMetadata);
            // An item is selected when all of its flag bits are set in the stored value.
            var selectedItems = this.ProtectedItems.Where(i => orientations.HasFlag(i.Value));
            foreach (var item in selectedItems)
            {
                this.SelectedItems.Add(item);
            }
        }

		private void OrientationsChanged(EnumValueViewModel<MobileInterfaceOrientations> orientation)
		{
			// If the change left nothing selected, the toggled item is put back, so this command
			// never leaves the selection empty.
			if (this.SelectedItems.Count == 0)
			{
                this.SelectedItems.Add(orientation);
			}

            this.RaiseProjectPropertyChanged();
		}
	}
}
