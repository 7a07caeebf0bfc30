/*
 * Stores a combined BackgroundMode flags value in project metadata as a semicolon-separated list
 * of short names, and reads it back. One static map from short name to flag, built from the enum's
 * view models, serves both directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.UI.ViewModels;

namespace Telerik.BlackDragon.Client.Mobile.iOS {

    public static class MobileProjectMetadataBackgroundModeExtensions {
        public const string BackgroundModeProperty = "iOSBackgroundMode";
        private const string Separator = ";";

        /// <summary>
        /// Keys are each member's ShortName. None is left out, so it is never written as a name.
        /// </summary>
        private static readonly IDictionary<string, BackgroundMode> map = EnumValueViewModel.FromType<BackgroundMode>().Where(backgroundMode => backgroundMode.Value != BackgroundMode.None).ToDictionary(o => o.ShortName, o => o.Value);

        public static BackgroundMode GetBackgroundModes(this IProjectMetadata projectMetadata) {
            var value = projectMetadata.GetProperty(BackgroundModeProperty, null);

            if (!string.IsNullOrEmpty(value)) {
                var modes = value.Split(Separator.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                // Each name's flag is OR-ed onto None, so two stored names yield the union of
                // their two flags. A name missing from the map makes the indexer throw
                // KeyNotFoundException.
                return modes.Aggregate(BackgroundMode.None, (a, b) => a | map[b]);
            }

            return BackgroundMode.None;
        }

        public static void SetBackgroundModes(this IProjectMetadata projectMetadata, BackgroundMode backgroundModes) {
            // An empty string is stored rather than a name for None, and reading it back returns
            // None.
            if (backgroundModes == BackgroundMode.None) {
                projectMetadata.SetProperty(BackgroundModeProperty, string.Empty);
                return;
            }

            // Every map entry whose bits are all set in backgroundModes is listed, in the map's
            // enumeration order.
            var activeBackgroundModes = map.Where(pair => backgroundModes.HasFlag(pair.Value)).Select(pair => pair.Key);
            projectMetadata.SetProperty(BackgroundModeProperty, string.Join(Separator, activeBackgroundModes));
        }
    }
}
