/*
 * Base property page that lists every value of the enum TEnum as a toggleable item and lets the
 * user enable, disable or filter them by name. LoadProjectProperties builds one item per enum
 * value, marks those returned by GetEnabledEnumValues as enabled and then listens for IsEnabled
 * changes, which are reported as project property changes. Typing into EnumNameFilter pushes a
 * tick into a subject that is throttled and marshalled to the imported SynchronizationContext
 * before the item filter is refreshed. The subscription is made in OnImportsSatisfied because it
 * needs that imported context.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Windows.Input;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.UI.ViewModels;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels
{
    public abstract class EnumValuePropertyPageViewModelBase<TEnum> : PropertyPageViewModelBase<ToggableViewModelAdapter<EnumValueViewModel<TEnum>>>, IMobilePropertyPageViewModel where TEnum : struct
    {
        [Import]
        public SynchronizationContext SynchronizationContext { get; set; }

        public ICommand SelectAllCommand { get; private set; }

        public ICommand DeselectAllCommand { get; private set; }

        /// <summary>
        /// Lazy query over the loaded items, re-evaluated each time it is enumerated, so it always
        /// reflects current toggle states.
        /// </summary>
        public IEnumerable<ToggableViewModelAdapter<EnumValueViewModel<TEnum>>> EnabledItems
        {
            get { return ProtectedItems.Where(x => x.IsEnabled); }
        }

        protected override Predicate<ToggableViewModelAdapter<EnumValueViewModel<TEnum>>> ItemsFilter
        {
            get { return DoesMatchNameFilter; }
        }

        /// <summary>
        /// Quiet period before a filter refresh: typing "And" quickly causes one refresh 300 ms
        /// after the last keystroke, not three.
        /// </summary>
        private readonly TimeSpan filterDelay = TimeSpan.FromMilliseconds(300);
        /// <summary>
        /// Carries only a change signal; the filter text itself is read from EnumNameFilter when
        /// the refresh runs.
        /// </summary>
        private readonly Subject<object> filterChangedObservable = new Subject<object>();

        private string enumNameFilter;
        public string EnumNameFilter
        {
            get { return enumNameFilter; }
            set
            {
                // Setting the same text again raises nothing and does not schedule a refresh.
                if (enumNameFilter != value)
                {
                    enumNameFilter = value;

                    RaisePropertyChanged(() => EnumNameFilter);

                    filterChangedObservable.OnNext(null);
                }

            }
        }

        public EnumValuePropertyPageViewModelBase()
        {
            this.SelectAllCommand = new DelegateCommand(this.SelectAll);
            this.DeselectAllCommand = new DelegateCommand(this.DeselectAll);
        }

        public override void OnImportsSatisfied()
        {
            // Throttle emits on a timer thread, so ObserveOn moves the refresh back onto the
            // imported SynchronizationContext before the items are filtered.
            filterChangedObservable
                     .Throttle(filterDelay)
                     .ObserveOn(this.SynchronizationContext)
                     .Subscribe(_ => this.OnItemsFilterUpdated());

            base.OnImportsSatisfied();
        }

        public abstract string Header { get; }

        protected abstract IEnumerable<TEnum> GetEnabledEnumValues();

        protected override void LoadProjectProperties()
        {
            // One adapter per enum value, materialised once so the same instances are both
            // configured here and loaded below.
            var items = EnumValueViewModel
                .FromType<TEnum>()
                .Select(x => new ToggableViewModelAdapter<EnumValueViewModel<TEnum>>(x))
                .ToArray();

            // Set lookup keeps the membership test per item cheap; duplicate enabled values
            // collapse into one entry.
            var enabledEnumValues = new HashSet<TEnum>(GetEnabledEnumValues());

            foreach (ToggableViewModelAdapter<EnumValueViewModel<TEnum>> item in items)
            {
                // IsEnabled is set before the handler is attached, so loading the stored state
                // does not itself report a project property change.
                item.IsEnabled = enabledEnumValues.Contains(item.Value.Value);
                item.PropertyChanged += ViewModelPropertyChanged;
            }

            LoadItems(items);
        }

        private void ViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ToggableViewModelAdapter<EnumValueViewModel<TEnum>> viewModel = (ToggableViewModelAdapter<EnumValueViewModel<TEnum>>)sender;

            // Only IsEnabled changes mark the project properties as changed; other property
            // changes on an item are ignored.
            if (e.PropertyName == PropertySupport.ExtractPropertyName(() => viewModel.IsEnabled))
            {
                this.RaiseProjectPropertyChanged();
            }
        }

        private void SelectAll()
        {
            this.ChangeIsEnabled(true);
        }

        private void DeselectAll()
        {
            this.ChangeIsEnabled(false);
        }

        private void ChangeIsEnabled(bool isEnabled)
        {
            // Each item whose IsEnabled changes goes through ViewModelPropertyChanged, so a
            // select-all or deselect-all reports project property changes item by item.
            foreach (ToggableViewModelAdapter<EnumValueViewModel<TEnum>> item in this.ProtectedItems)
            {
                item.IsEnabled = isEnabled;
            }
        }

        private bool DoesMatchNameFilter(ToggableViewModelAdapter<EnumValueViewModel<TEnum>> viewModel)
        {
            // A null or empty filter matches every item; otherwise a case-insensitive substring
            // test on the display name, so "land" matches "Landscape".
            return string.IsNullOrEmpty(this.EnumNameFilter) || viewModel.Value.DisplayName.Contains(this.EnumNameFilter, StringComparison.OrdinalIgnoreCase);
        }
    }
}
