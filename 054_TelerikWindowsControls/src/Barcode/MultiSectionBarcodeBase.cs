/*
 * Holds the values a sectioned barcode template draws from: five GeometryGroup values for the
 * start, left, middle, right and trailing bars, and two strings for the left and right text. Each
 * one is a dependency property with a public identifier, so XAML bindings and styles can reach it.
 * The CLR wrappers are internal, so property syntax works only inside this assembly. The class
 * adds no logic: every accessor passes straight through GetValue or SetValue, so a change raises
 * the usual dependency property notification to anything bound.
 */
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Barcode
{
    /// <summary>
    /// Represents a multi-section barcode, such as EAN and UPC.
    /// </summary>
    public abstract class MultiSectionBarcodeBase : BarcodeBase
    {
        #region Dependency Properties

        /// <summary><see cref="PathGeometry"/> for TrailingBarcodeGeometry.Data.</summary>
        public static readonly DependencyProperty TrailingGeometryProperty = DependencyProperty.Register(
            "TrailingGeometry", typeof(GeometryGroup), typeof(MultiSectionBarcodeBase), new PropertyMetadata(new GeometryGroup()));

        /// <summary><see cref="PathGeometry"/> for StartBarcodeGeometry.Data.</summary>
        public static readonly DependencyProperty StartGeometryProperty = DependencyProperty.Register(
            "StartGeometry", typeof(GeometryGroup), typeof(MultiSectionBarcodeBase), new PropertyMetadata(new GeometryGroup()));

        /// <summary><see cref="PathGeometry"/> for MiddleBarcodeGeometry.Data.</summary>
        public static readonly DependencyProperty MiddleGeometryProperty = DependencyProperty.Register(
            "MiddleGeometry", typeof(GeometryGroup), typeof(MultiSectionBarcodeBase), new PropertyMetadata(new GeometryGroup()));

        /// <summary><see cref="PathGeometry"/> for LeftBarcodeGeometry.Data.</summary>
        public static readonly DependencyProperty LeftGeometryProperty = DependencyProperty.Register(
            "LeftGeometry", typeof(GeometryGroup), typeof(MultiSectionBarcodeBase), new PropertyMetadata(new GeometryGroup()));

        /// <summary><see cref="PathGeometry"/> for RightBarcodeGeometry.Data.</summary>
        public static readonly DependencyProperty RightGeometryProperty = DependencyProperty.Register(
            "RightGeometry", typeof(GeometryGroup), typeof(MultiSectionBarcodeBase), new PropertyMetadata(new GeometryGroup()));

        /// <summary><see cref="TextBlock"/> for LeftBarcodeText.Text.</summary>
        public static readonly DependencyProperty LeftTextProperty = DependencyProperty.Register(
            "LeftText", typeof(string), typeof(MultiSectionBarcodeBase), new PropertyMetadata(string.Empty));

        /// <summary><see cref="TextBlock"/> for RightBarcodeText.Text.</summary>
        public static readonly DependencyProperty RightTextProperty = DependencyProperty.Register(
            "RightText", typeof(string), typeof(MultiSectionBarcodeBase), new PropertyMetadata(string.Empty));

#endregion Dependency Properties

        #region Properties

        /// <summary>Gets or sets the LeftText</summary>
        [System.ComponentModel.Description("Gets or sets the LeftText")]
        internal string LeftText
        {
            // Returns string.Empty until a value is set, and null only if null was assigned.
            get { return (string)this.GetValue(LeftTextProperty); }
            set { this.SetValue(LeftTextProperty, value); }
        }

        /// <summary>
        /// With no local value, this reads the single GeometryGroup created for the registration
        /// metadata, which every instance without its own value shares. Assigning replaces that
        /// reference rather than changing the shared group.
        /// </summary>
        internal GeometryGroup TrailingGeometry
        {
            get { return (GeometryGroup)this.GetValue(TrailingGeometryProperty); }
            set { this.SetValue(TrailingGeometryProperty, value); }
        }

        /// <summary>Gets or sets the RightText</summary>
        [System.ComponentModel.Description("Gets or sets the RightText")]
        internal string RightText
        {
            // Same pass-through as LeftText, with the same string.Empty default.
            get { return (string)this.GetValue(RightTextProperty); }
            set { this.SetValue(RightTextProperty, value); }
        }

        /// <summary>
        /// Start section bars. Like TrailingGeometry, this reads the shared metadata default group
        /// until it is assigned.
        /// </summary>
        internal GeometryGroup StartGeometry
        {
            get { return (GeometryGroup)this.GetValue(StartGeometryProperty); }
            set { this.SetValue(StartGeometryProperty, value); }
        }

        /// <summary>
        /// Middle section bars. Reads the shared default group until a value is set.
        /// </summary>
        internal GeometryGroup MiddleGeometry
        {
            get { return (GeometryGroup)this.GetValue(MiddleGeometryProperty); }
            set { this.SetValue(MiddleGeometryProperty, value); }
        }

        /// <summary>
        /// Left section bars. Falls back to the shared metadata default when unset.
        /// </summary>
        internal GeometryGroup LeftGeometry
        {
            get { return (GeometryGroup)this.GetValue(LeftGeometryProperty); }
            set { this.SetValue(LeftGeometryProperty, value); }
        }

        /// <summary>
        /// Right section bars. A set value is stored per instance; the default is the shared group.
        /// </summary>
        internal GeometryGroup RightGeometry
        {
            get { return (GeometryGroup)this.GetValue(RightGeometryProperty); }
            set { this.SetValue(RightGeometryProperty, value); }
        }

        #endregion Properties
    }
}
