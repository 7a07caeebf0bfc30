/*
 * Wraps a ProvisionType for display together with its display name and an index. All three values
 * are set once in the constructor and are read-only from outside, so they never change after
 * creation.
 */
using System;
using System.Security;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile.iOS.ViewModels.Publish
{
    public class ProvisionViewModel : ViewModelBase
    {
        public string ProvisionTypeName
        {
            get;
            private set;
        }

        public int Index
        {
            get;
            private set;
        }

        public ProvisionType ProvisionType
        {
            get;
            private set;
        }

        /// <summary>
        /// The index is stored exactly as given and is not checked against anything.
        /// </summary>
        public ProvisionViewModel(ProvisionType provisionType, int index)
        {
            this.ProvisionTypeName = provisionType.GetDisplayName();
            this.ProvisionType = provisionType;
            this.Index = index;
        }
    }
}
