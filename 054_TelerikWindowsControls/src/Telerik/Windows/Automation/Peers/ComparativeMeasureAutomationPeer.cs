using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls.BulletGraph;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// AutomationPeer for the ComparativeMeasure
    /// </summary>
    public class ComparativeMeasureAutomationPeer : FrameworkElementAutomationPeer, IValueProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ComparativeMeasureAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The owning <see cref="ComparativeMeasure"/></param>
        public ComparativeMeasureAutomationPeer(ComparativeMeasure owner)
            : base(owner)
        { }

        #region IValueProvider Members

        /// <summary>
        /// Gets a value indicating whether the value of a control is read-only.
        /// </summary>
        bool IValueProvider.IsReadOnly
        {
            get
            {
                // The value is reported for reading only, and SetValue below always throws.
                return true;
            }
        }

        /// <summary>
        /// Gets the value of the owner.
        /// </summary>
        string IValueProvider.Value
        {
            get
            {
                // Throws when the owner is not a ComparativeMeasure, because OwningMeasure is then
                // null.
                return this.OwningMeasure.Value.ToString();
            }
        }

        #endregion

        internal ComparativeMeasure OwningMeasure
        {
            get
            {
                return this.Owner as ComparativeMeasure;
            }
        }

        void IValueProvider.SetValue(string value)
        {
            // Because IsReadOnly is always true, UI Automation clients should not call this
            // method.
            throw new System.NotSupportedException();
        }
        

        /// <summary>
        /// Returns the value pattern, if requested.
        /// </summary>
        /// <param name="patternInterface">Specifies which pattern has been requested.</param>
        /// <returns>
        /// The object that supports the pattern represented through <see cref="T:System.Windows.Automation.Peers.PatternInterface" />, if it is supported; otherwise, null.
        /// </returns>
        public override object GetPattern(PatternInterface patternInterface)
        {
            // Value is the only pattern exposed; every other pattern request returns null,
            // including patterns the base class would have supplied.
            if (patternInterface == PatternInterface.Value)
            {
                return this;
            }

            return null;
        }

        /// <summary>
        /// Gets the class name of the owner.
        /// </summary>
        /// <returns>
        /// The type name in a string.
        /// </returns>
        protected override string GetClassNameCore()
        {
            return "ComparativeMeasure";
        }

        /// <summary>
        /// Get the localized type of control for the <see cref="T:System.Windows.Automation.Peers.FrameworkElementAutomationPeer" />.
        /// </summary>
        /// <returns>
        /// The string that contains "comparative measure".
        /// </returns>
        protected override string GetLocalizedControlTypeCore()
        {
            return "comparative measure";
        }

        /// <summary>
        /// Gets the control type for the <see cref="T:System.Windows.Automation.Peers.FrameworkElementAutomationPeer" />.
        /// </summary>
        /// <returns>
        /// Enumeration value of <see cref="F:System.Windows.Automation.Peers.AutomationControlType.Custom" />.
        /// </returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }

        /// <summary>
        /// Gets the help text that is associated with the owner.
        /// </summary>
        /// <returns>
        /// The type name in a string.
        /// </returns>
        protected override string GetHelpTextCore()
        {
            return "ComparativeMeasure";
        }

        /// <summary>
        /// Gets the item status as the serialized custom properties of the owner.
        /// </summary>
        /// <returns>
        /// The serialized custom properties.
        /// </returns>
        protected sealed override string GetItemStatusCore()
        {
            // The item status is the serialized list of properties, which lets clients read the
            // brush, thickness and length through a standard property.
            var customProperties = GetCustomPropertyValuesCore();
            return PropertyValuePairExtensions.Serialize(customProperties);
        }

        private List<PropertyValuePair> GetCustomPropertyValuesCore()
        {
            var measure = this.Owner as ComparativeMeasure;

            // This runs before the null check, so ListControlProperties receives null when the
            // owner is of another type.
            var customProperties = PropertyValuePairExtensions.ListControlProperties(measure);

            // The measure-specific properties are added only for a ComparativeMeasure owner.
            if(measure != null)
            {
                customProperties.Add(new PropertyValuePair("Brush", measure.Brush));
                customProperties.Add(new PropertyValuePair("Value", measure.Value));
                customProperties.Add(new PropertyValuePair("Thickness", measure.Thickness));
                customProperties.Add(new PropertyValuePair("LengthPercent", measure.LengthPercent));
            }
            return customProperties;
        }
    }
}
