using System.Windows;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.Data.DataForm
{
    /// <summary>
    /// ViewModel of <see cref="RadDataForm"/>.
    /// </summary>
    public class FormViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing fields. Only this assembly may change current item, mode and collection binding.
        /// The button visibilities are publicly settable.
        /// </summary>
        private object currentItem;
        private RadDataFormMode mode;
        private DataItemCollection items;
        private bool isBoundToCollection;

        /// <summary>
        /// The default of each visibility field is Visible until UpdateButtonsVisibility runs.
        /// </summary>
        private Visibility addNewButtonVisibility;
        private Visibility deleteButtonVisibility;
        private Visibility editButtonVisibility;
        private Visibility navigationButtonsVisibility;
        private Visibility commitButtonVisibility;
        private Visibility cancelButtonVisibility;

        /// <summary>
        /// The currently selected item.
        /// </summary>
        public object CurrentItem
        {
            get
            {
                return this.currentItem;
            }

            internal set
            {
                // Reference comparison, so assigning the same instance raises no notification.
                if (value != this.currentItem)
                {
                    this.currentItem = value;
                    this.OnPropertyChanged("CurrentItem");
                }
            }
        }

        /// <summary>
        /// The current mode of the data form.
        /// </summary>
        public RadDataFormMode Mode
        {
            get
            {
                return this.mode;
            }

            internal set
            {
                // Change notification is raised only when the value really changes.
                if (value != this.mode)
                {
                    this.mode = value;
                    this.OnPropertyChanged("Mode");
                }
            }
        }

        /// <summary>
        /// The collection of items.
        /// </summary>
        public DataItemCollection Items
        {
            get
            {
                // Created on first read, so this getter never returns null.
                if (this.items == null)
                {
                    this.items = new DataItemCollection();
                }

                return this.items;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the data form is bound to collection type.
        /// </summary>
        /// <value></value>
        public bool IsBoundToCollection
        {
            get { return this.isBoundToCollection; }
            internal set
            {
                if (value != this.isBoundToCollection)
                {
                    this.isBoundToCollection = value;
                    // Fires only when the value really changes.
                    OnPropertyChanged("IsBoundToCollection");
                }
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the AddNew button.
        /// </summary>
        /// <value></value>
        public Visibility AddNewButtonVisibility
        {
            get { return this.addNewButtonVisibility; }
            // Unlike the properties above, each visibility setter raises the notification even
            // when the value is unchanged.
            set
            {
                this.addNewButtonVisibility = value;
                this.OnPropertyChanged("AddNewButtonVisibility");
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the button that deleted the current item.
        /// </summary>
        /// <value></value>
        public Visibility DeleteButtonVisibility
        {
            get { return this.deleteButtonVisibility; }
            set
            {
                this.deleteButtonVisibility = value;
                this.OnPropertyChanged("DeleteButtonVisibility");
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the button that enables edit mode.
        /// </summary>
        /// <value></value>
        public Visibility EditButtonVisibility
        {
            get { return this.editButtonVisibility; }
            set
            {
                this.editButtonVisibility = value;
                this.OnPropertyChanged("EditButtonVisibility");
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the navigation buttons.
        /// </summary>
        /// <value></value>
        public Visibility NavigationButtonsVisibility
        {
            get { return this.navigationButtonsVisibility; }
            set
            {
                this.navigationButtonsVisibility = value;
                this.OnPropertyChanged("NavigationButtonsVisibility");
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the button that commits the changed values.
        /// </summary>
        /// <value></value>
        public Visibility CommitButtonVisibility
        {
            get { return this.commitButtonVisibility; }
            set
            {
                this.commitButtonVisibility = value;
                this.OnPropertyChanged("CommitButtonVisibility");
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the button that cancels the changes.
        /// </summary>
        /// <value></value>
        public Visibility CancelButtonVisibility
        {
            get { return this.cancelButtonVisibility; }
            set
            {
                this.cancelButtonVisibility = value;
                this.OnPropertyChanged("CancelButtonVisibility");
            }
        }

        /// <summary>
        /// First applies the user's flags to each button. Then it hides what makes no sense: add,
        /// delete and navigation without a collection, and edit under auto-edit. The order matters,
        /// because the user flags would otherwise undo these overrides.
        /// </summary>
        internal void UpdateButtonsVisibility(DataFormCommandButtonsVisibility? dataFormCommandButtonsVisibility, bool autoEdit)
        {
            this.AddNewButtonVisibility = GetUserSetVisibility(DataFormCommandButtonsVisibility.Add, dataFormCommandButtonsVisibility);
            this.DeleteButtonVisibility = GetUserSetVisibility(DataFormCommandButtonsVisibility.Delete, dataFormCommandButtonsVisibility);
            this.EditButtonVisibility = GetUserSetVisibility(DataFormCommandButtonsVisibility.Edit, dataFormCommandButtonsVisibility);
            this.NavigationButtonsVisibility = GetUserSetVisibility(DataFormCommandButtonsVisibility.Navigation, dataFormCommandButtonsVisibility);
            this.CommitButtonVisibility = GetUserSetVisibility(DataFormCommandButtonsVisibility.Commit, dataFormCommandButtonsVisibility);
            this.CancelButtonVisibility = GetUserSetVisibility(DataFormCommandButtonsVisibility.Cancel, dataFormCommandButtonsVisibility);

            if (!this.IsBoundToCollection)
            {
                this.AddNewButtonVisibility = Visibility.Collapsed;
                this.DeleteButtonVisibility = Visibility.Collapsed;
                this.NavigationButtonsVisibility = Visibility.Collapsed;
            }

            if (autoEdit)
            {
                this.EditButtonVisibility = Visibility.Collapsed;
            }
        }

        private static Visibility GetUserSetVisibility(DataFormCommandButtonsVisibility modeToTest, DataFormCommandButtonsVisibility? newValue)
        {
            // A null flag set hides every button.
            if (!newValue.HasValue)
            {
                return Visibility.Collapsed;
            }

            // The test passes only when all bits of modeToTest are set. For example, with the
            // value Add|Edit, Add is Visible and Delete is Collapsed.
            if ((modeToTest & newValue) == modeToTest)
            {
                return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }
    }
}
