namespace Telerik.Windows.Automation.Peers
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Text.RegularExpressions;
	using System.Windows;
	using System.Windows.Automation.Peers;
	using System.Windows.Automation.Provider;
	using System.Windows.Controls;
	using Telerik.Windows.Controls.Gauge;

	/// <summary>
	/// Automation peer that is the parent of the container providing a layer between Automation clients (e.g. UIA, or similar)
	/// and the <see cref="GraphicIndicator"/> entity. Inherits <see cref="FrameworkElementAutomationPeer"/> functionality.
	/// </summary>
	public class GraphicIndicatorAutomationPeer : FrameworkElementAutomationPeer, IValueProvider
	{
		/// <summary>
		/// Initializes a new instance of the GraphicIndicatorAutomationPeer class
		/// </summary>
		/// <param name="owner">The indicator on which the automation is performed.</param>
		public GraphicIndicatorAutomationPeer(GraphicIndicator owner)
			: base(owner)
		{
		}

		/// <summary>
		/// Gets a value that indicates whether the value of a control is read-only.
		/// </summary>
		/// <returns>
		/// true if the element is read-only; false if it can be modified.
		/// </returns>
		bool IValueProvider.IsReadOnly
		{
			// Automation clients may set the value through SetValue.
			get { return false; }
		}

		/// <summary>
		/// Gets the value of the control.
		/// </summary>
		/// <returns>
		/// The value of the control.
		/// </returns>
		string IValueProvider.Value
		{
			// Formatted with the invariant culture, matching the format that SetValue parses.
			get { return this.OwningIndicator.Value.ToString(CultureInfo.InvariantCulture); }
		}
		
		/// <summary>
		/// Gets the owning <see cref="GraphicIndicator"/>.
		/// </summary>
		internal GraphicIndicator OwningIndicator
		{
			get
			{
				// Null if the owner is not a GraphicIndicator. The Value members then throw.
				return this.Owner as GraphicIndicator;
			}
		}

		/// <summary>
		/// Sets the value of a control.
		/// </summary>
		/// <param name="value">The value to set.</param>
		/// <exception cref="ArgumentException">The value cannot be converted to a double.</exception>
		void IValueProvider.SetValue(string value)
		{
			double val;
			// Only the invariant culture is accepted, so "1.5" parses in every locale and "1,5" is
			// rejected.
			if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out val))
			{
				// Unparsable text raises an ArgumentException, as the Value pattern expects, and
				// the indicator is left unchanged.
				throw new ArgumentException("Value cannot be converted from a string to a double format the control recognizes.");
			}

			this.OwningIndicator.Value = val;
		}

		/// <summary>
		/// Gets the control pattern that is associated with the specified System.Windows.Automation.Peers.PatternInterface.
		/// </summary>
		/// <param name="patternInterface">One of the enumeration values that indicates the control pattern to return.</param>
		/// <returns>
		/// Returns this GraphicIndicatorAutomationPeer to support UI Automation if patternInterface is
		/// PatternInterface.Value, or returns null to indicate that the pattern is not supported. 
		/// </returns>
		public override object GetPattern(PatternInterface patternInterface)
		{
			// Only the Value pattern is exposed. Every other pattern returns null, including any
			// the base peer might offer.
			if (patternInterface == PatternInterface.Value)
			{
				return this;
			}

			return null;
		}

		/// <summary>
		/// Gets the class name of the element controlled for automation.
		/// </summary>
		/// <returns>
		/// The type name of the owning indicator.
		/// </returns>
		protected override string GetClassNameCore()
		{
			return this.Owner.GetType().Name;
		}

		/// <summary>
		/// Gets the localized control type of the element controlled for automation.
		/// </summary>
		/// <returns>
		/// The type name of the owning indicator, split into lower-case words.
		/// </returns>
		protected override string GetLocalizedControlTypeCore()
		{
			string className = this.Owner.GetType().Name;

			// Puts a space before an upper-case letter that follows a lower-case letter, and
			// before an upper-case letter that is followed by a lower-case letter. For example,
			// "GraphicIndicator" becomes " Graphic Indicator" and then "graphic indicator".
			className = Regex.Replace(className, @"((?<=[a-z])[A-Z]|[A-Z](?=[a-z]))", " $1");
			// Trim removes the leading space that is added before the first capital.
			return className.Trim().ToLower();
		}

		/// <summary>
		/// Gets the control type of the element controlled for automation.
		/// </summary>
		/// <returns>
		/// Always <see cref="AutomationControlType.Custom"/>.
		/// </returns>
		protected override AutomationControlType GetAutomationControlTypeCore()
		{
			return AutomationControlType.Custom;
		}

		/// <summary>
		/// Gets the help text for the GraphicIndicator.
		/// </summary>
		/// <returns>The help text.</returns>
		protected override string GetHelpTextCore()
		{
			return "GraphicIndicator";
		}

		/// <summary>
		/// Gets the serialized status of all the custom properties within the control.
		/// </summary>
		/// <returns>Strnig representation of the custom properties within the control.</returns>
		protected sealed override string GetItemStatusCore()
		{
			List<PropertyValuePair> propsCollection = this.GetCustomPropertyValuesCore();
			return PropertyValuePairExtensions.Serialize(propsCollection);
		}

		/// <summary>
		/// Repsonsible for building a List of custom properties.
		/// </summary>
		/// <returns>Return a List of custom property names and corresponding values.</returns>
		private List<PropertyValuePair> GetCustomPropertyValuesCore()
		{
			GraphicIndicator indi = this.Owner as GraphicIndicator;

			// Called before the null check. The indicator-specific entries are added only when the
			// owner is a GraphicIndicator.
			List<PropertyValuePair> customProps = PropertyValuePairExtensions.ListControlProperties(indi);

			if (indi != null)
			{
				customProps.Add(new PropertyValuePair("InternalAnimationStarted", indi.InternalAnimationStarted));
				customProps.Add(new PropertyValuePair("OffPosition", indi.OffPosition));
				customProps.Add(new PropertyValuePair("PlaybackFrame", indi.PlaybackFrame));
				customProps.Add(new PropertyValuePair("RefreshMode", indi.RefreshMode));
				customProps.Add(new PropertyValuePair("RefreshRate", indi.RefreshRate));
				customProps.Add(new PropertyValuePair("SnapInterval", indi.SnapInterval));
				customProps.Add(new PropertyValuePair("SnapType", indi.SnapType));
				customProps.Add(new PropertyValuePair("TooltipFormat", indi.TooltipFormat));
				customProps.Add(new PropertyValuePair("Value", indi.Value));
				customProps.Add(new PropertyValuePair("UseRangeColor", indi.UseRangeColor));
			}

			return customProps;
		}
	}
}
