/*
 * Keeps the check state of a flags-enum editor in sync with a string value. CreateEnumItemsSource
 * builds one FlagEnumValueViewModel per declared enum member, and Value holds the selected names.
 * The two directions run through shared state. When an item's check state changes, the ItemChanged
 * handler rebuilds Value from the checked items. When a value comes from outside, ValidateValue
 * parses it into EnumValue and UpdateSelectedStateOfItems checks the matching items. In that step
 * 0 is treated as a "none" choice and -1 as a "select all" choice. ShouldUpdateItems is the guard
 * that stops programmatic check changes from rewriting Value.
 */
using System;
using Telerik.Windows.Data;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    public class FlagEnumEditorViewModel : ViewModelBase
    {
        /// <summary>
        /// Created once in the constructor and never replaced. CreateEnumItemsSource only appends
        /// to it, so the ItemChanged subscription stays attached to the collection the editor
        /// shows.
        /// </summary>
        private readonly ObservableItemCollection<FlagEnumValueViewModel> enumItemsSource;
        private Type enumType;
        private object enumValue;
        /// <summary>
        /// Starts true, so check changes made by the user rewrite Value. UpdateSelectedStateOfItems
        /// turns it off while it sets items from EnumValue.
        /// </summary>
        private bool shouldUpdateItems = true;
        /// <summary>
        /// True while the -1 member counts as chosen. UpdateItemsOnSelectAllChanged sets it;
        /// choosing a single member or the 0 member clears it.
        /// </summary>
        private bool isSelectAllEnabled;
        private string currentValue;
        private List<FlagEnumValueViewModel> selectedItems;

        public ObservableItemCollection<FlagEnumValueViewModel> EnumItemsSource
        {
            get
            {
                return this.enumItemsSource;
            }
        }

        internal Type EnumType
        {
            get
            {
                return this.enumType;
            }
            set
            {
                this.enumType = value;
            }
        }

        internal object EnumValue
        {
            get
            {
                return this.enumValue;
            }
            set
            {
                this.enumValue = value;
            }
        }

        public bool IsSelectAllEnabled
        {
            get
            {
                return this.isSelectAllEnabled;
            }
            set
            {
                if (isSelectAllEnabled != value)
                {
                    this.isSelectAllEnabled = value;
                    this.OnPropertyChanged("IsSelectAllEnabled");
                }
            }
        }

        public List<FlagEnumValueViewModel> SelectedItems
        {
            get
            {
                if (this.selectedItems == null)
                {
                    this.selectedItems = new List<FlagEnumValueViewModel>();
                }

                // Each read filters the items again, so the result is a new snapshot in collection
                // order, which is declaration order. Later IsSelected changes do not update a list
                // already returned.
                this.selectedItems = this.EnumItemsSource.Where(e => e.IsSelected).ToList();

                return this.selectedItems;
            }
        }

        public bool ShouldUpdateItems
        {
            get
            {
                return this.shouldUpdateItems;
            }
            set
            {
                if (this.shouldUpdateItems != value)
                {
                    this.shouldUpdateItems = value;
                    this.OnPropertyChanged("ShouldUpdateItems");
                }
            }
        }

        /// <summary>
        /// Holds either the checked names joined by commas or the 0 member's name alone. Its change
        /// notification is what FlagEnumEditor listens for to copy the text into its own Value.
        /// </summary>
        public string Value
        {
            get
            {
                return this.currentValue;
            }
            set
            {
                if (this.currentValue != value)
                {
                    this.currentValue = value;
                    this.OnPropertyChanged("Value");
                }
            }
        }

        internal FlagEnumEditorViewModel()
        {
            if (this.enumItemsSource == null)
            {
                this.enumItemsSource = new ObservableItemCollection<FlagEnumValueViewModel>();
            }
            // Each ItemChanged raised by the collection reaches the handler below. This includes
            // changes made by this class's own Update methods, which is why ShouldUpdateItems
            // exists.
            this.enumItemsSource.ItemChanged += new EventHandler<ItemChangedEventArgs<FlagEnumValueViewModel>>(OnEnumItemsSourceItemChanged);
        }

        void OnEnumItemsSourceItemChanged(object sender, ItemChangedEventArgs<FlagEnumValueViewModel> e)
        {
            this.OnEnumItemsSourceItemChanged(e.Item);
        }

        private void OnEnumItemsSourceItemChanged(FlagEnumValueViewModel flagEnumValue)
        {
            // During UpdateSelectedStateOfItems this is false, so the items it checks and unchecks
            // leave Value untouched.
            if (this.ShouldUpdateItems)
            {
                this.UpdateValueProperty(flagEnumValue);
            }
        }

        /// <summary>
        /// Example with members None=0, A=1, B=2: checking B while A is checked gives Value "A,B".
        /// Any change to the 0 member, even unchecking it, leaves it checked and sets Value to its
        /// name alone.
        /// </summary>
        private void UpdateValueProperty(FlagEnumValueViewModel flagEnumValue)
        {
            long val = Convert.ToInt64(flagEnumValue.FlagValue);
            if (val == 0)
            {
                flagEnumValue.IsSelected = true;
                this.Value = flagEnumValue.Name;
            }
            else
            {
                // While select-all mode is on, changing any non-zero member unchecks the -1
                // member.
                if (this.IsSelectAllEnabled)
                {
                    //uncheck the select all value
                    this.EnumItemsSource.Where(i => Convert.ToInt64(i.FlagValue) == -1).FirstOrDefault().IsSelected = false;
                }

                //sync the Value property with the ViewModel state
                this.Value = string.Join(",", this.SelectedItems.Select(i => i.Name).ToArray());
            }

            this.ShouldUpdateItems = true;
        }

        /// <summary>
        /// Only literal fields are taken, which are the declared enum members, in declaration
        /// order. GetValue on these static fields ignores the instance argument. A null type adds
        /// nothing.
        /// </summary>
        internal void CreateEnumItemsSource(Type currentEnumType)
        {
            ObservableItemCollection<FlagEnumValueViewModel> createdEnumSource = new ObservableItemCollection<FlagEnumValueViewModel>();

            if (currentEnumType != null)
            {
                this.EnumType = currentEnumType;
                //get the enum values and descriptions and fill the combo box source
                foreach (FieldInfo val in currentEnumType.GetFields().Where(f => f.IsLiteral))
                {
                    object value = val.GetValue(currentEnumType);
                    // The raw constant is the member's underlying integer, for example 4 for a
                    // member declared as 4. It is widened to long so the rest of the class
                    // compares plain numbers.
                    long flagValue = long.Parse(val.GetRawConstantValue().ToString());
                    string name = val.Name;
                    string description = val.Description();
                    FlagEnumValueViewModel enumMember = new FlagEnumValueViewModel(value, name, description, flagValue);
                    createdEnumSource.Add(enumMember);
                }
            }

            this.enumItemsSource.AddRange(createdEnumSource);
        }

        /// <summary>
        /// Example: EnumValue A|B prints as "A, B" and splits into "A" and "B". Each part is parsed
        /// back to a member and checked through UpdateItemsOnDistinctValueChanged. The names joined
        /// with "," and no space in UpdateValueProperty reach here only after Enum.Parse and the
        /// enum's own ToString have produced the ", " form.
        /// </summary>
        internal void UpdateSelectedStateOfItems()
        {
            // This is set first so the IsSelected changes below do not rebuild Value. It is not
            // turned back on here; UpdateValueProperty and the editor's value callback do that.
            this.ShouldUpdateItems = false;

            // Unchecking everything first means only the members named in EnumValue end up
            // checked. IsSelectAllEnabled is not touched by this.
            this.ClearSelectedItemsCollection();
            //if the value holder is clean (nothing is chosen) do nothing
            if (this.EnumValue != null)
            {
                //get the selected enum constants.
                IEnumerable<object> selectedValues = this.EnumValue
                    .ToString()
                    .Split(new string[] { ", " }, StringSplitOptions.None)
                    .Select(v => Enum.Parse(this.EnumType, v, true));

                //set the IsSelected property of the corresponding Enum member to true.
                foreach (object val in selectedValues)
                {
                    // The member is reduced to its number so that 0 and -1 can be told apart from
                    // ordinary flags.
                    long flagValue = Convert.ToInt64(val);
                    //when the none option is chosen
                    if (flagValue == 0)
                    {
                        this.UpdateItemsOnSelectNoneChanged();
                        continue;
                    }
                    else if (flagValue == -1)
                    {
                        /*NOTE: we have a special case for the SelectAll value (-1).
                         deal the SelectAll option and the available options as two exclusive sets.
                         when the SelectAll option is chosen, all available options should be displayed checked (including
                         their descriptions) and no item should be selected (in the DropDown).
                         the same logic is applied when the SelectAll option is not chosen (IsSelected == false).
                         */
                        this.UpdateItemsOnSelectAllChanged();
                        continue;
                    }
                    //set IsSelected property to the selected enum member
                    this.UpdateItemsOnDistinctValueChanged(flagValue);
                }
            }
        }

        /// <summary>
        /// Checks the item whose flag equals numericValue and unchecks the 0 member. If select-all
        /// mode was on, it first unchecks every other item and leaves that mode. Otherwise, items
        /// already checked stay checked, which is how several members build up one after another.
        /// </summary>
        internal void UpdateItemsOnDistinctValueChanged(long numericValue)
        {
            this.UnselectSelectNoneValue();

            IEnumerable<FlagEnumValueViewModel> itemsToCheck = this.EnumItemsSource.Where(i => Convert.ToInt64(i.FlagValue) != numericValue);
            if (this.IsSelectAllEnabled)
            {
                //uncheck all
                foreach (var item in itemsToCheck)
                {
                    item.IsSelected = false;
                }

                //uncheck the SelectAll value
                this.IsSelectAllEnabled = false;

            }

            this.EnumItemsSource.Where(i => Convert.ToInt64(i.FlagValue) == numericValue).FirstOrDefault().IsSelected = true;
        }

        /// <summary>
        /// Checks every item except the 0 member, including the -1 member itself.
        /// </summary>
        internal void UpdateItemsOnSelectAllChanged()
        {
            this.UnselectSelectNoneValue();

            this.IsSelectAllEnabled = true;

            IEnumerable<FlagEnumValueViewModel> itemsToCheck = this.EnumItemsSource.Where(i => Convert.ToInt64(i.FlagValue) != 0);
            foreach (var item in itemsToCheck)
            {
                item.IsSelected = true;
            }
        }

        /// <summary>
        /// Unchecks every non-zero item and turns select-all mode off. The 0 member is then checked
        /// only when Value is not null.
        /// </summary>
        internal void UpdateItemsOnSelectNoneChanged()
        {
            //check all except none
            IEnumerable<FlagEnumValueViewModel> itemsToCheck = this.EnumItemsSource.Where(i => Convert.ToInt64(i.FlagValue) != 0);

            //uncheck the SelectAll value
            this.IsSelectAllEnabled = false;

            //uncheck all
            foreach (var item in itemsToCheck)
            {
                item.IsSelected = false;
            }

            //check the selected value
            if (this.Value != null)
            {
                FlagEnumValueViewModel selectNoneVal = this.EnumItemsSource.Where(i => Convert.ToInt64(i.FlagValue) == 0).FirstOrDefault();
                if (selectNoneVal != null)
                {
                    selectNoneVal.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Leaves IsSelectAllEnabled unchanged; only the items' check marks are cleared.
        /// </summary>
        internal void ClearSelectedItemsCollection()
        {
            //clear the list of the previously selected items
            foreach (FlagEnumValueViewModel item in this.EnumItemsSource)
            {
                item.IsSelected = false;
            }
        }

        internal void UnselectSelectNoneValue()
        {
            FlagEnumValueViewModel selectNoneVal = this.EnumItemsSource.Where(i => Convert.ToInt64(i.FlagValue) == 0).FirstOrDefault();
            if (selectNoneVal != null)
            {
                selectNoneVal.IsSelected = false;
            }
        }

        /// <summary>
        /// Verify if the passed value is an allowed member of the enum.
        /// If yes return the validated value, else throw an exception.
        /// </summary>
        /// <param name="type">The current enum type.</param>
        /// <param name="baseValue">The value to validate.</param>
        /// <returns>The validated enum value.</returns>
        internal object ValidateValue(Type type, object baseValue)
        {
            // For a null value, an empty value or a type that is not an enum, EnumValue keeps its
            // previous value, and that previous value is returned.
            if (type != null && type.IsEnum && baseValue != null && !string.IsNullOrEmpty(baseValue.ToString()))
            {
                try
                {
                    // Parsing ignores case and accepts a single name, a comma-separated list of
                    // names, or a number in text form.
                    this.EnumValue = Enum.Parse(type, baseValue.ToString(), true);
                }
                catch
                {
                    // Any parse failure is reported as an ArgumentException that names the input
                    // text.
                    throw new ArgumentException(string.Format("There is no enum member {0} among the available enum values.", baseValue.ToString()));
                }
            }

            // Returns the enum's own text form. For example, input "a,b" for members A and B comes
            // back as "A, B", and this becomes the coerced Value of the editor.
            return this.EnumValue != null ? this.EnumValue.ToString() : null;
        }
    }
}
