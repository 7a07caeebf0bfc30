/*
 * Wizard page where the platforms for a LivePatch are chosen. It is registered under its own
 * constant with the export flag set to true, and its imported view model becomes the DataContext.
 * A selection-changed handler mirrors the list control's changes into the view model's
 * SelectedItems collection.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Client.Mobile.LivePatch.ViewModels;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.UI.Wizard;
using Telerik.BlackDragon.Client.Mobile.Core.UI.Publish;
 

namespace Telerik.BlackDragon.Client.Mobile.LivePatch
{
    /// <summary>
    /// Interaction logic for LivePatchWizardPlatformPage.xaml
    /// </summary>
    [LivePatchPageExport(Indentifier, true)]
    public partial class LivePatchWizardPlatformPage : WizardPage
    {
        /// <summary>
        /// The export attribute above reads this constant, so changing it changes the page's
        /// registered identifier.
        /// </summary>
        public const string Indentifier = "LivePatchSelectTarget";

        public LivePatchWizardPlatformPage()
        {
            this.InitializeComponent();
        }

        [Import]
        public VsLivePatchPlatformViewModel ViewModel
        {
            get { return (VsLivePatchPlatformViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }

        /// <summary>
        /// The platforms checked in the list are the view model's selection, which the patch is
        /// published to.
        /// </summary>
        private void OnPlatformsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItems must really be an ICollection of PlatformItemViewModelAdapter, or this
            // cast throws.
            var selectedItems = (ICollection<PlatformItemViewModelAdapter>)this.ViewModel.SelectedItems;
            // Removals run before additions, so an item reported in both lists ends up present. A
            // non-adapter item in either list makes the foreach cast throw.
            foreach (PlatformItemViewModelAdapter item in e.RemovedItems)
            {
                selectedItems.Remove(item);
            }

            foreach (PlatformItemViewModelAdapter item in e.AddedItems)
            {
                // No duplicate check is made here, so whether an item can be held twice depends on
                // the collection behind SelectedItems.
                selectedItems.Add(item);
            }
        }
    }
}
