/*
 * Picks a WPF data template for emulator list items by device platform. A
 * PlatformItemViewModelAdapter item gets the Android, iOS or WP8 template that matches the
 * platform of its PlatformStateViewModel. Any other item, and any unmatched platform, falls back
 * to GeneralTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Common.Data.MobileService;
namespace Telerik.BlackDragon.Client.Mobile.Core.UI.Selectors
{
    public class NativeEmulatorsTemplateSelector : DataTemplateSelector
    {
        public DataTemplate GeneralTemplate { get; set; }

        public DataTemplate GeneralPlatformTemplate { get; set; }

        public DataTemplate AndroidTemplate { get; set; }

        public DataTemplate WP8ItemTemplate { get; set; }

        public DataTemplate iOSItemTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A null item, or an item of any other type, leaves viewModel null and ends with
            // GeneralTemplate.
            PlatformItemViewModelAdapter viewModel = item as PlatformItemViewModelAdapter;

            DataTemplate result = null;

            if (viewModel != null)
            {
                // For adapter items, PlatformStateViewModel must be non-null here.
                DevicePlatform platform = viewModel.PlatformStateViewModel.Platform;

                // A platform with no case leaves result null.
                switch (platform)
                {
                    case DevicePlatform.Android:
                        result = AndroidTemplate;
                        break;

                    case DevicePlatform.iOS:
                        result = iOSItemTemplate;
                        break;

                    case DevicePlatform.WP8:
                        result = WP8ItemTemplate;
                        break;
                }
            }

            // The fallback also covers a matching template property that was left unset. For
            // example, a WP8 item gets GeneralTemplate when WP8ItemTemplate is null.
            return result ?? GeneralTemplate;
        }
    }
}
