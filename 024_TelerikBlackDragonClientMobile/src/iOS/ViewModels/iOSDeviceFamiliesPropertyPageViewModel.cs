/*
 * Maps the project's iOS device families onto two checkbox flags. LoadProjectProperties reads the
 * families from project metadata into the flags, and SaveProjectProperties writes the checked
 * flags back as a sequence of families. Each setter raises its notifications only when the value
 * actually changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Mobile.iOS.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
	public class iOSDeviceFamiliesPropertyPageViewModel : PropertyPageViewModelBase, System.ComponentModel.Composition.IPartImportsSatisfiedNotification
    {
		private bool iPhoneDeviceFamilySelected;
		private bool iPadDeviceFamilySelected;

		public bool IPhoneDeviceFamilySelected
		{
			get
			{
				return this.iPhoneDeviceFamilySelected;
			}

			set
			{
				if (this.iPhoneDeviceFamilySelected != value)
				{
					this.iPhoneDeviceFamilySelected = value;

					RaisePropertyChanged("IPhoneDeviceFamilySelected");
					// There is no loading guard here, so when LoadProjectProperties changes a
					// flag, that is also reported as a project property change.
					RaiseProjectPropertyChanged();
				}
			}
		}

		public bool IPadDeviceFamilySelected
		{
			get
			{
				return this.iPadDeviceFamilySelected;
			}

			set
			{
				if (this.iPadDeviceFamilySelected != value)
				{
					this.iPadDeviceFamilySelected = value;

					RaisePropertyChanged("IPadDeviceFamilySelected");
					RaiseProjectPropertyChanged();
				}
			}
		}

		public override void SaveProjectProperties()
		{
			// The lazy sequence is passed as is and is evaluated when SetDeviceFamilies enumerates
			// it. For example, both flags set gives IPhoneAndIPod then IPad, and neither set gives
			// an empty sequence.
			var deviceFamilies = this.GetSelectedDeviceFamilies();

			this.ProjectMetadata.SetDeviceFamilies(deviceFamilies);
		}

		protected override void LoadProjectProperties()
		{
			var deviceFamilies = this.ProjectMetadata.GetDeviceFamilies();

	        // Only these two families are read; any other value in the metadata has no flag on
	        // this page.
	        this.IPhoneDeviceFamilySelected = deviceFamilies.Contains(DeviceFamily.IPhoneAndIPod);
	        this.IPadDeviceFamilySelected = deviceFamilies.Contains(DeviceFamily.IPad);
        }

        private IEnumerable<DeviceFamily> GetSelectedDeviceFamilies()
        {
            if (this.IPhoneDeviceFamilySelected)
            {
                yield return DeviceFamily.IPhoneAndIPod;
            }

            if (this.IPadDeviceFamilySelected)
            {
                yield return DeviceFamily.IPad;
            }
        }
    }
}
