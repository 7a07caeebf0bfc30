using System.Windows;
using System.Windows.Automation.Peers;
using Telerik.Windows.Controls;
using System.Text;

namespace Telerik.Windows.Automation.Peers
{
	/// <summary>
	/// A <see cref="FrameworkElementAutomationPeer"/> for the <see cref="RadCollectionNavigator"/> class.
	/// </summary>
	public class RadCollectionNavigatorAutomationPeer : FrameworkElementAutomationPeer
    {
		#region ctor

		/// <summary>
		/// Initializes a new instance of the <see cref="RadCollectionNavigatorAutomationPeer"/> class.
		/// </summary>
		/// <param name="owner">The owner element to create an automation peer for.</param>
        public RadCollectionNavigatorAutomationPeer(RadCollectionNavigator owner) : base(owner) 
        {
        }

		#endregion

		#region Properties

		/// <summary>
		/// Null when the owner is not a RadCollectionNavigator, so every member below checks for
		/// null before reading navigator state.
		/// </summary>
		private RadCollectionNavigator OwningCollectionNavigator
		{
			get
			{
				return this.Owner as RadCollectionNavigator;
			}
		}

		#endregion

		#region Overrides of AutomationPeer

		/// <summary>
		/// Gets the control type of this item.
		/// </summary>
		/// <returns><see cref="AutomationControlType.Group"/></returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            // Reported as a group because the navigator hosts several buttons rather than acting
            // as one control.
            return AutomationControlType.Group;
        }

		/// <summary>
		/// Gets the class name of this instance.
		/// </summary>
        protected override string GetClassNameCore()
        {
            // Uses the type name, so subclasses still report "RadCollectionNavigator".
            return typeof(RadCollectionNavigator).Name;
        }

		/// <summary>
		/// Gets the name of this instance.
		/// </summary>
        protected override string GetNameCore()
        {
            // The name is the element's Name with "RadCollectionNavigator" appended, e.g.
            // "ordersNavRadCollectionNavigator".
            return this.GetSpecificInformation();
        }

		/// <summary>
		/// Gets the help text for this instance.
		/// </summary>
        protected override string GetHelpTextCore()
        {
            return typeof(RadCollectionNavigator).Name;
        }

		/// <summary>
		/// Gets the item status that contains the context the item resides in.
		/// </summary>
        protected override string GetItemStatusCore()
        {
            // Returns an empty status when there is no owner.
            if (this.OwningCollectionNavigator != null)
			{
				// Builds a "!#"-separated list in a fixed order: CanAddNew, CanDelete, CanEdit,
				// the four move flags, CommandButtonsVisibility, CurrentIndex, CurrentItem,
				// ItemCount, then the base status. Anything reading this string relies on that
				// order, so new fields belong at the end.
				StringBuilder specificInformationBuilder = new StringBuilder();

				specificInformationBuilder.Append(string.Format("{0}!#", this.OwningCollectionNavigator.CanAddNew.ToString()));
				specificInformationBuilder.Append(string.Format("{0}!#", this.OwningCollectionNavigator.CanDelete.ToString()));
				specificInformationBuilder.Append(string.Format("{0}!#", this.OwningCollectionNavigator.CanEdit.ToString()));
				specificInformationBuilder.Append(string.Format("{0}!#", this.OwningCollectionNavigator.CanMoveToFirstItem.ToString()));
				specificInformationBuilder.Append(string.Format("{0}!#", this.OwningCollectionNavigator.CanMoveToLastItem.ToString()));
				specificInformationBuilder.Append(string.Format("{0}!#", this.OwningCollectionNavigator.CanMoveToNextItem.ToString()));
				specificInformationBuilder.Append(string.Format("{0}!#", this.OwningCollectionNavigator.CanMoveToPreviousItem.ToString()));
				specificInformationBuilder.Append(string.Format("{0}!#", this.OwningCollectionNavigator.CommandButtonsVisibility.ToString()));
				specificInformationBuilder.Append(string.Format("{0}!#", this.OwningCollectionNavigator.CurrentIndex.ToString()));
				// A null current item gives an empty field, so the separator count stays the same.
				specificInformationBuilder.Append(string.Format("{0}!#", this.OwningCollectionNavigator.CurrentItem != null ? this.OwningCollectionNavigator.CurrentItem.ToString() : string.Empty));
				specificInformationBuilder.Append(string.Format("{0}!#", this.OwningCollectionNavigator.ItemCount.ToString()));
                // No separator is added here; the base status is appended as it is.
                specificInformationBuilder.Append(this.OwningCollectionNavigator.GetBaseControlItemStatus());

				return specificInformationBuilder.ToString();
			}

			return string.Empty;
        }

		/// <summary>
		/// Gets the Automation Id of this instance.
		/// </summary>
		protected override string GetAutomationIdCore()
		{
			// A cached id takes priority; only a null or empty one falls back to the generated
			// name.
			if (this.OwningCollectionNavigator != null && !string.IsNullOrEmpty(this.OwningCollectionNavigator.CachedAutomationId))
			{
				return this.OwningCollectionNavigator.CachedAutomationId;
			}

			return this.GetSpecificInformation();
		}

		#endregion

		internal string GetSpecificInformation()
		{
			if (this.OwningCollectionNavigator != null)
			{
				return string.Format("{0}{1}", this.OwningCollectionNavigator.Name, "RadCollectionNavigator");
			}

			return this.GetNameCore();
		}
    }
} 
