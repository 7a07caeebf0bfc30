/*
 * Exposes a RadMap to UI Automation with fixed class, type and help strings, and reports its live
 * settings through the item-status text. GetItemStatusCore asks the private collector for
 * name/value pairs and hands them to PropertyValuePairExtensions.Serialize. The collector starts
 * from the list that ListItemsControlProperties builds, then appends the map's own properties.
 * Each item-status request rebuilds the list from the map's current values, so nothing is cached
 * between calls.
 */
using System.Collections.Generic;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls;
using System.Windows.Automation.Peers;
using System.Windows;
using Telerik.Windows.Controls.Map;
using System.Windows.Controls;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Wraps the map element so automation clients can identify the control and read its
    /// configuration as a single status string.
    /// </summary>
    public class RadMapAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// The map passed here becomes Owner, which the property collector casts back to RadMap.
        /// </summary>
        public RadMapAutomationPeer(RadMap owner)
            : base(owner)
        {
        }

        protected override string GetClassNameCore()
        {
            return "RadMap";
        }

        protected override string GetLocalizedControlTypeCore()
        {
            return "map";
        }

        /// <summary>
        /// The control type is Custom, so the localized type string "map" is what tells clients
        /// what kind of element this is.
        /// </summary>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }

        protected override string GetHelpTextCore()
        {
            return "RadMap";
        }

        /// <summary>
        /// Sealed, so derived peers cannot replace the serialized status text and still inherit
        /// this map property dump.
        /// </summary>
        protected sealed override string GetItemStatusCore()
        {
            List<PropertyValuePair> propertyValues = this.GetCustomPropertyValuesCore();

            // The pairs go to Serialize in insertion order, shared properties first and then the
            // map-specific ones.
            return PropertyValuePairExtensions.Serialize(propertyValues);
        }

        /// <summary>
        /// Builds a fresh list on every call and returns it to the caller, so changes made by the
        /// caller do not affect later requests.
        /// </summary>
        private List<PropertyValuePair> GetCustomPropertyValuesCore()
        {
            // A safe cast, so an owner that is not a RadMap produces null instead of an exception.
            RadMap map = this.Owner as RadMap;
            List<PropertyValuePair> propertyValues = PropertyValuePairExtensions.ListItemsControlProperties(map);
            // When the cast fails, only the pairs from ListItemsControlProperties are returned and
            // no map-specific entries are added.
            if (map != null)
            {
                // Each pair holds the property's current value object, read at the moment status
                // is requested.
                propertyValues.Add(new PropertyValuePair("Center", map.Center));
                propertyValues.Add(new PropertyValuePair("GeographicalBounds", map.GeographicalBounds));
                propertyValues.Add(new PropertyValuePair("IsInitialized", map.IsInitialized));
                propertyValues.Add(new PropertyValuePair("LocationRect", map.LocationRect));
                propertyValues.Add(new PropertyValuePair("PinchManipulationSensitivity", map.PinchManipulationSensitivity));
                propertyValues.Add(new PropertyValuePair("ZoomLevel", map.ZoomLevel));
                propertyValues.Add(new PropertyValuePair("DistanceUnit", map.DistanceUnit));
                propertyValues.Add(new PropertyValuePair("GeoBoundsNW", map.GeoBoundsNW));
                propertyValues.Add(new PropertyValuePair("GeoBoundsSE", map.GeoBoundsSE));
                propertyValues.Add(new PropertyValuePair("MouseWheelMode", map.MouseWheelMode));
                propertyValues.Add(new PropertyValuePair("MouseWheelSensitivity", map.MouseWheelSensitivity));
                propertyValues.Add(new PropertyValuePair("IsKeyboardNavigationEnabled", map.IsKeyboardNavigationEnabled));
                propertyValues.Add(new PropertyValuePair("CommandBarVisibility", map.CommandBarVisibility));
                propertyValues.Add(new PropertyValuePair("MaxZoomLevel", map.MaxZoomLevel));
                propertyValues.Add(new PropertyValuePair("MinZoomLevel", map.MinZoomLevel));
                propertyValues.Add(new PropertyValuePair("MiniMapExpanderVisibility", map.MiniMapExpanderVisibility));
                propertyValues.Add(new PropertyValuePair("IsMiniMapExpanded", map.IsMiniMapExpanded));
                propertyValues.Add(new PropertyValuePair("MiniMapWidth", map.MiniMapWidth));
                propertyValues.Add(new PropertyValuePair("MiniMapHeight", map.MiniMapHeight));
                propertyValues.Add(new PropertyValuePair("MouseLocationIndicatorVisibility", map.MouseLocationIndicatorVisibility));
                propertyValues.Add(new PropertyValuePair("NavigationVisibility", map.NavigationVisibility));
                propertyValues.Add(new PropertyValuePair("ZoomBarDropDownHeight", map.ZoomBarDropDownHeight));
                propertyValues.Add(new PropertyValuePair("ZoomBarVisibility", map.ZoomBarVisibility));
                propertyValues.Add(new PropertyValuePair("ZoomBarPresetsVisibility", map.ZoomBarPresetsVisibility));
                propertyValues.Add(new PropertyValuePair("ScaleVisibility", map.ScaleVisibility));
                propertyValues.Add(new PropertyValuePair("MouseClickMode", map.MouseClickMode));
                propertyValues.Add(new PropertyValuePair("MouseDoubleClickMode", map.MouseDoubleClickMode));
                propertyValues.Add(new PropertyValuePair("MouseDragMode", map.MouseDragMode));
                propertyValues.Add(new PropertyValuePair("MouseSelectionMode", map.MouseSelectionMode));
                propertyValues.Add(new PropertyValuePair("MouseShiftDragMode", map.MouseShiftDragMode));
                propertyValues.Add(new PropertyValuePair("UseDefaultLayout", map.UseDefaultLayout));
                propertyValues.Add(new PropertyValuePair("UseSpringAnimations", map.UseSpringAnimations));
                // New map properties must be added before the closing brace so they appear after
                // the existing entries in the serialized output.
                propertyValues.Add(new PropertyValuePair("SpringAnimationsMode", map.SpringAnimationsMode));
            }
            return propertyValues;
        }
    }
}
