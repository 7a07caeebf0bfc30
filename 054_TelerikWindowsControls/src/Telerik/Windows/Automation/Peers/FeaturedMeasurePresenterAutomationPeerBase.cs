using System.Collections.Generic;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls.BulletGraph;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Base AutomationPeer for the FeaturedMeasurePresenter
    /// </summary>
    public abstract class FeaturedMeasurePresenterAutomationPeerBase : FrameworkElementAutomationPeer, IValueProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FeaturedMeasurePresenterAutomationPeerBase"/> class.
        /// </summary>
        /// <param name="owner">The owning <see cref="FeaturedMeasurePresenter"/></param>
        protected FeaturedMeasurePresenterAutomationPeerBase(FeaturedMeasurePresenter owner)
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
                // Throws NullReferenceException when the presenter's Content is not a MeasureBase,
                // or when the owner is not a FeaturedMeasurePresenter.
                return (this.OwningMeasurePresenter.Content as MeasureBase).Value.ToString();
            }
        }

        #endregion

        internal FeaturedMeasurePresenter OwningMeasurePresenter
        {
            get
            {
                return this.Owner as FeaturedMeasurePresenter;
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
            // Value is the only pattern exposed; every other pattern request returns null.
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
            // Both derived peers report this class name, so only the localized control type tells
            // featured and projected measures apart.
            return "FeaturedMeasurePresenter";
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
            return "FeaturedMeasurePresenter";
        }

        /// <summary>
        /// Gets the item status as the serialized custom properties of the owner.
        /// </summary>
        /// <returns>
        /// The serialized custom properties.
        /// </returns>
        protected sealed override string GetItemStatusCore()
        {
            // Sealed, so derived peers can only change the localized control type and not the item
            // status.
            var customProperties = GetCustomPropertyValuesCore();
            return PropertyValuePairExtensions.Serialize(customProperties);
        }

        private List<PropertyValuePair> GetCustomPropertyValuesCore()
        {
            var featuredMeasurePresenter = this.Owner as FeaturedMeasurePresenter;

            // Only the content control properties are listed here, unlike the comparative measure,
            // which also lists its own measure values.
            var customProperties = PropertyValuePairExtensions.ListContentControlProperties(featuredMeasurePresenter);

            return customProperties;
        }
    }
}

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// AutomationPeer for the featured measure
    /// </summary>
    public class FeaturedMeasureAutomationPeer : FeaturedMeasurePresenterAutomationPeerBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FeaturedMeasureAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The owning <see cref="FeaturedMeasurePresenter"/></param>
        public FeaturedMeasureAutomationPeer(FeaturedMeasurePresenter owner)
            : base(owner)
        {
        }



        /// <summary>
        /// Get the localized type of control for the <see cref="T:System.Windows.Automation.Peers.FrameworkElementAutomationPeer" />.
        /// </summary>
        /// <returns>
        /// The string that contains "featured measure".
        /// </returns>
        protected override string GetLocalizedControlTypeCore()
        {
            // This string is the only difference from the projected measure peer.
            return "featured measure";
        }
    }
}

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// AutomationPeer for the projected measure
    /// </summary>
    public class ProjectedMeasureAutomationPeer : FeaturedMeasurePresenterAutomationPeerBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectedMeasureAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The owning <see cref="FeaturedMeasurePresenter"/></param>
        public ProjectedMeasureAutomationPeer(FeaturedMeasurePresenter owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Get the localized type of control for the <see cref="T:System.Windows.Automation.Peers.FrameworkElementAutomationPeer" />.
        /// </summary>
        /// <returns>
        /// The string that contains "projected measure".
        /// </returns>
        protected override string GetLocalizedControlTypeCore()
        {
            // This string is the only difference from the featured measure peer.
            return "projected measure";
        }
    }
}
