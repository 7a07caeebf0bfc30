/*
 * Keeps a filter view model and its FilterDescriptor in step in both directions. The constructor
 * wraps each item property in an ItemPropertyDefinitionViewModel, selects the member named by the
 * descriptor, and then copies the descriptor's operator, value and case sensitivity. Once
 * isInitialized is true, the Operator, Value and IsCaseSensitive setters write through to the
 * descriptor. Descriptor changes come back through a weak PropertyChanged subscription. Choosing a
 * member resets the value, sets Member and MemberType, and rebuilds the operator list. The
 * optional callback may change that list and its default. Dispose unsubscribes and nulls the
 * state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Security.Permissions;
using System.Collections;
using System.Reflection;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.Data.DataFilter
{
    public class SimpleFilterViewModel : ViewModelBase, IWeakEventListener<PropertyChangedEventArgs>
    {
        private readonly Action<FilterOperatorsLoadingEventArgs> filterOperatorsLoadingCallback;
        private WeakEvent.WeakEventToken<PropertyChangedEventArgs> propertyChangedToken;
        private bool isInitialized;
        private FilterDescriptor descriptor;
        private ICollection<ItemPropertyDefinitionViewModel> availableMembers = new Collection<ItemPropertyDefinitionViewModel>();
        private ItemPropertyDefinitionViewModel selectedMember;
        private ObservableCollection<FilterOperator> availableOperators = new ObservableCollection<FilterOperator>();
        private string member;
        private Type memberType;
        private FilterOperator? filterOperator;
        private object value;
        private bool isCaseSensitive;
        private IEnumerable<ItemPropertyDefinition> itemProperties;

        /// <summary>
        /// The descriptor must be an OperatorValueFilterDescriptorBase, because operator, value and
        /// case sensitivity are read and written through that cast. Member and MemberType reach the
        /// descriptor even during construction, because their setters do not check isInitialized.
        /// </summary>
        internal SimpleFilterViewModel(FilterDescriptor descriptor, IEnumerable<ItemPropertyDefinition> itemProperties, Action<FilterOperatorsLoadingEventArgs> filterOperatorsLoadingCallback)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }
            this.descriptor = descriptor;

            if (itemProperties == null)
            {
                throw new ArgumentNullException("itemProperties");
            }
            this.itemProperties = itemProperties;

            this.filterOperatorsLoadingCallback = filterOperatorsLoadingCallback;

            foreach (ItemPropertyDefinition itemProperty in this.ItemProperties)
            {
                this.availableMembers.Add(new ItemPropertyDefinitionViewModel(itemProperty));
            }

            // This selects the member first, which resets Value and fills AvailableOperators. The
            // lines after it then copy the descriptor's own operator and value over those
            // defaults. isInitialized is still false here, so those copies are not written back to
            // the descriptor.
            this.UpdateSelectedMember(this.Descriptor.Member);

            this.Operator = ((OperatorValueFilterDescriptorBase)this.Descriptor).Operator;
            this.Value = ((OperatorValueFilterDescriptorBase)this.Descriptor).Value;
            this.IsCaseSensitive = ((OperatorValueFilterDescriptorBase)this.Descriptor).IsCaseSensitive;

            this.SubscribeToEvents();

            // This is set last so that every assignment above stays local. Only changes made after
            // construction are pushed to the descriptor.
            this.isInitialized = true;
        }

        /// <summary>
        /// An empty or null name selects the first available member. A name is matched exactly and
        /// case-sensitively against PropertyName, and an unknown name throws. With no members at
        /// all, the selection becomes null.
        /// </summary>
        private void UpdateSelectedMember(string member)
        {
            if (this.AvailableMembers.Count() == 0)
            {
                this.SelectedMember = null;
                return;
            }

            if (!string.IsNullOrEmpty(member))
            {
                ItemPropertyDefinitionViewModel selectedMember = this.AvailableMembers.Where(ip => ip.PropertyName == member).FirstOrDefault();
                if (selectedMember == null)
                {
                    string exceptionMessage = string.Format("There is no member with name {0} among the available members.", member);
                    throw new ArgumentException(exceptionMessage, "descriptor.Member");
                }

                this.SelectedMember = selectedMember;
            }
            else
            {
                this.SelectedMember = this.AvailableMembers.FirstOrDefault();
            }
        }

        #region IWeakEventListener<PropertyChangedEventArgs> Members

        /// <summary>
        /// Descriptor changes are copied back through the setters, and those setters ignore equal
        /// values. For example, setting Operator writes Descriptor.Operator, the descriptor raises
        /// "Operator", and assigning the same value here does nothing, which ends the loop.
        /// </summary>
        void IWeakEventListener<PropertyChangedEventArgs>.ReceiveWeakEvent(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case "Member":
                    this.Member = this.Descriptor.Member;
                    break;

                case "Operator":
                    this.Operator = ((OperatorValueFilterDescriptorBase)this.Descriptor).Operator;
                    break;

                case "Value":
                    this.Value = ((OperatorValueFilterDescriptorBase)this.Descriptor).Value;
                    break;

                case "IsCaseSensitive":
                    this.IsCaseSensitive = ((OperatorValueFilterDescriptorBase)this.Descriptor).IsCaseSensitive;
                    break;
            }
        }

        #endregion

        #region Events

        private void SubscribeToEvents()
        {
            // The weak token lets the descriptor raise events to this listener without the
            // listener having to stay subscribed forever. UnsubscribeFromEvents releases the token
            // and clears it, so calling it a second time does nothing.
            this.propertyChangedToken = WeakEvent.Subscribe<FilterDescriptor, PropertyChangedEventArgs>("PropertyChanged", this.Descriptor, this);
        }

        private void UnsubscribeFromEvents()
        {
            if (this.propertyChangedToken != null)
            {
                this.propertyChangedToken.Unsubscribe();
                this.propertyChangedToken = null;
            }
        }

        #endregion

        /// <summary>
        /// Only null and the exact empty string count here. A string of spaces such as "  " is
        /// treated as a real value and goes through type conversion.
        /// </summary>
        private static bool IsNullOrAnEmptyString(object obj)
        {
            if (obj == null)
            {
                return true;
            }

            return (obj is string && (string)obj == string.Empty);
        }

        /// <summary>
        /// This is true only while RefreshFilterOperators runs inside the SelectedMember setter.
        /// </summary>
        internal bool SuspendEditorCreatedEvent
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the filtering should be case sensitive.
        /// </summary>
        public bool IsCaseSensitive
        {
            get
            {
                return this.isCaseSensitive;
            }
            set
            {
                if (this.IsCaseSensitive != value)
                {
                    this.isCaseSensitive = value;

                    // Before initialization, the value comes from the descriptor itself, so
                    // writing it back would be redundant.
                    if (this.isInitialized)
                    {
                        ((OperatorValueFilterDescriptorBase)this.Descriptor).IsCaseSensitive = value;
                    }

                    this.OnPropertyChanged("IsCaseSensitive");
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected filter member.
        /// </summary>
        /// <value>
        /// The selected field name.
        /// </value>
        public ItemPropertyDefinitionViewModel SelectedMember
        {
            get
            {
                return this.selectedMember;
            }
            set
            {
                // With members available, the new value must be one of them; with none, only null
                // is allowed. Anything else throws ArgumentException before any state changes.
                if (this.SelectedMember != value)
                {
                    int availableMembersCount = this.AvailableMembers.Count();
                    if (availableMembersCount > 0)
                    {
                        if (value == null || !this.AvailableMembers.Contains(value))
                        {
                            ArgumentException exception = new ArgumentException("The SelectedMember should be one of the AvailableMembers.", "SelectedMember");
                            throw exception;
                        }
                    }
                    else
                    {
                        if (value != null)
                        {
                            ArgumentException exception = new ArgumentException("The SelectedMember can only be set to null when there are not AvailableMembers.", "SelectedMember");
                            throw exception;
                        }
                    }

                    // The field is stored before Member is set. When Member calls
                    // UpdateSelectedMember, that call finds the same member and does nothing
                    // instead of recursing.
                    this.selectedMember = value;
                    ((ISuspendNotifications)this.Descriptor).SuspendNotifications();

                    // The old value may not fit the new member's type, so it is unset before the
                    // member changes. The steps up to ResumeNotifications run between the
                    // descriptor's SuspendNotifications and ResumeNotifications calls.
                    this.Value = OperatorValueFilterDescriptorBase.UnsetValue;

                    this.Member = this.SelectedMember.PropertyName;
                    this.MemberType = this.SelectedMember.PropertyType;

                    this.SuspendEditorCreatedEvent = true;
                    this.RefreshFilterOperators();
                    this.SuspendEditorCreatedEvent = false;

                    ((ISuspendNotifications)this.Descriptor).ResumeNotifications();

                    this.OnPropertyChanged("SelectedMember");
                }
            }
        }

        /// <summary>
        /// The current operator is kept if the new list still contains it. Otherwise the callback's
        /// default is used, and after that the first available operator.
        /// </summary>
        private void RefreshFilterOperators()
        {
            FilterOperator? filterOperator = this.Operator;
            // Setting Operator to null first means the final assignment below always counts as a
            // change. That change raises Operator and IsFilterEditorEnabled and writes to the
            // descriptor, even when the same operator is restored.
            this.Operator = null;
            this.AvailableOperators.Clear();

            if (this.MemberType != null && this.SelectedMember != null)
            {
                // The callback receives the operators that apply to MemberType and may replace
                // them or set DefaultOperator before the list is filled.
                FilterOperatorsLoadingEventArgs args = new FilterOperatorsLoadingEventArgs(this.SelectedMember.ItemPropertyDefinition, this.MemberType.ApplicableFilterOperators());

                if (this.FilterOperatorsLoadingCallback != null)
                {
                    this.FilterOperatorsLoadingCallback(args);
                }

                this.AvailableOperators.AddRange(args.AvailableOperators);

                if (args.DefaultOperator.HasValue)
                {
                    filterOperator = new FilterOperator?(args.DefaultOperator.Value);
                    // An inactive descriptor gets the default operator at once. This happens even
                    // during construction, when the Operator setter would not write it.
                    if (this.Descriptor != null && !this.Descriptor.IsActive)
                    {
                        this.Descriptor.Operator = filterOperator.Value;
                    }
                }
            }

            if (filterOperator.HasValue && this.AvailableOperators.Contains(filterOperator.Value))
            {
                this.Operator = filterOperator;
            }
            else
            {
                // If the list is empty, FirstOrDefault yields the enum's default value, so
                // Operator is never left null after a refresh.
                this.Operator = new FilterOperator?(this.AvailableOperators.FirstOrDefault());
            }
        }

        #region Properties

        [System.ComponentModel.Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public FilterDescriptor Descriptor
        {
            get
            {
                return this.descriptor;
            }
        }

        /// <summary>
        /// Gets the available members that can be selected in the UI.
        /// </summary>
        /// <value>
        /// The available fields.
        /// </value>
        public IEnumerable<ItemPropertyDefinitionViewModel> AvailableMembers
        {
            get
            {
                return this.availableMembers;
            }
        }

        /// <summary>
        /// Gets the collection of available operators.
        /// </summary>
        /// <value>
        /// The available operators.
        /// </value>
        public ObservableCollection<FilterOperator> AvailableOperators
        {
            get
            {
                return this.availableOperators;
            }
        }

        /// <summary>
        /// Gets or sets the selected operator.
        /// </summary>
        /// <value>
        /// The selected operator.
        /// </value>
        public FilterOperator? Operator
        {
            get
            {
                return this.filterOperator;
            }
            set
            {
                // Both this setter and descriptor echoes come through here, and equal values stop
                // at this check. A null operator is stored locally but never written to the
                // descriptor.
                if (this.Operator != value)
                {
                    this.filterOperator = value;
                    if (value.HasValue && this.isInitialized && this.Descriptor != null)
                    {
                        this.Descriptor.Operator = value.Value;
                    }
                    this.OnPropertyChanged("Operator");
                    // IsFilterEditorEnabled depends on Operator, so its change is raised
                    // alongside.
                    this.OnPropertyChanged("IsFilterEditorEnabled");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the filter editors should be enabled in the UI.
        /// This determines whether the user is allowed to enter a value for the filter.
        /// </summary>
        /// <value>
        /// <c>true</c> if the filter editor should be enabled; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>
        /// This property is a convenient way to depend on the condition when a filter editor
        /// should be enabled. Usually this implementations will simply check whether a member and an
        /// operator are selected.
        /// </remarks>
        public bool IsFilterEditorEnabled
        {
            // A value can be entered only when there is a member and a non-unary operator, because
            // unary operators take no operand.
            get
            {
                if (string.IsNullOrEmpty(this.Member))
                {
                    return false;
                }

                if (this.Operator == null)
                {
                    return false;
                }

                if (this.Operator.Value.IsUnary())
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Gets or sets the value to filter the data with.
        /// </summary>
        /// <value>
        /// The filter value.
        /// </value>
        public object Value
        {
            get
            {
                return this.value;
            }
            set
            {
                // The comparison is by reference on object. Two separately boxed equal numbers
                // therefore still count as a change and go through the rules below.
                if (this.Value != value)
                {
                    if (value == OperatorValueFilterDescriptorBase.UnsetValue)
                    {
                        this.SetValue(OperatorValueFilterDescriptorBase.UnsetValue);
                    }
                    else if (!IsNullOrAnEmptyString(value))
                    {
                        // A value whose type fits MemberType is stored as is. Any numeric value
                        // for a numeric member is also stored unconverted, for example an int 5
                        // for a double member.
                        if (value.GetType().IsCompatibleWith(this.MemberType))
                        {
                            this.SetValue(value);
                        }
                        else if (this.MemberType.IsNumericType() && value.GetType().IsNumericType())
                        {
                            this.SetValue(value);
                        }
                        else if (value is string)
                        {
                            // Strings are converted to MemberType, so "42" becomes the int 42 for
                            // an int member. A failed conversion throws a FormatException with a
                            // localized message and stores nothing. A non-string value of another
                            // type matches no branch and leaves the stored value as it was.
                            object convertedValue;
                            bool success = Telerik.Windows.Data.TypeExtensions.TryConvert(value, this.MemberType, out convertedValue);
                            if (success)
                            {
                                this.SetValue(convertedValue);
                            }
                            else
                            {
                                string exceptionMessage = LocalizationManager.GetString("FilterEditorFormatExceptionMessage");
                                throw new FormatException(exceptionMessage);
                            }
                        }
                    }
                    else
                    {
                        // Null or "" cannot be held by a non-nullable value type such as int, so
                        // it becomes UnsetValue. For string or int? the value becomes null.
                        if (this.MemberType.IsValueType && !this.MemberType.IsNullableType())
                        {
                            this.SetValue(OperatorValueFilterDescriptorBase.UnsetValue);
                        }
                        else
                        {
                            this.SetValue(null);
                        }
                    }

                    this.OnPropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// Every branch of the Value setter stores through here, so the descriptor receives the
        /// converted value, not the raw input.
        /// </summary>
        private void SetValue(object value)
        {
            this.value = value;
            if (this.isInitialized)
            {
                ((OperatorValueFilterDescriptorBase)this.Descriptor).Value = value;
            }
        }

        /// <summary>
        /// Gets the type of the member being filtered.
        /// </summary>
        /// <value>
        /// The type of the member.
        /// </value>
        public Type MemberType
        {
            get
            {
                return this.memberType;
            }
            private set
            {
                if (this.MemberType != value)
                {
                    this.memberType = value;
                    // This writes to the descriptor without checking isInitialized, so the
                    // descriptor's MemberType follows every member change, including the one made
                    // in the constructor.
                    this.Descriptor.MemberType = value;
                    this.OnPropertyChanged("MemberType");
                }
            }
        }

        /// <summary>
        /// Gets the name of the member to filter with.
        /// </summary>
        /// <value>
        /// The name of the member.
        /// </value>
        public string Member
        {
            get
            {
                return this.member;
            }
            // The value is unset first, then the field is stored before UpdateSelectedMember runs.
            // This way the SelectedMember setter finds Member already equal when it sets it, and
            // does not loop back.
            private set
            {
                if (this.Member != value)
                {
                    this.Value = OperatorValueFilterDescriptorBase.UnsetValue;
                    this.member = value;
                    this.Descriptor.Member = value;
                    this.UpdateSelectedMember(value);
                    this.OnPropertyChanged("Member");
                    this.OnPropertyChanged("IsFilterEditorEnabled");
                }
            }
        }

        internal Action<FilterOperatorsLoadingEventArgs> FilterOperatorsLoadingCallback
        {
            get
            {
                return this.filterOperatorsLoadingCallback;
            }
        }

        /// <summary>
        /// Gets the collection of item properties used to select a member for the filter.
        /// </summary>
        /// <value>The item properties.</value>
        internal IEnumerable<ItemPropertyDefinition> ItemProperties
        {
            get
            {
                return this.itemProperties;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// After Dispose the descriptor is null, so the text "Disposed" is returned instead.
        /// </summary>
        public override string ToString()
        {
            if (this.Descriptor != null)
            {
                return this.Descriptor.ToString();
            }
            return "Disposed";
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing">
        /// True to release both managed and unmanaged resources; false to release only unmanaged resources
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // The code unsubscribes before dropping the descriptor, because the token refers to
            // that descriptor. The collections are cleared before the references are set to null.
            if (disposing)
            {
                this.UnsubscribeFromEvents();

                this.descriptor = null;
                this.selectedMember = null;
                if (this.availableMembers != null)
                {
                    this.availableMembers.Clear();
                    this.availableMembers = null;
                }
                this.member = null;
                this.memberType = null;
                this.filterOperator = null;
                this.value = null;
                this.itemProperties = null;
                if (this.availableOperators != null)
                {
                    this.availableOperators.Clear();
                    this.availableOperators = null;
                }
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
