/*
 * Hosts the editor control for one simple filter and rebuilds it when the property definition or
 * operator changes. It does not create editors itself: RefreshFilterEditor raises the bubbling
 * RequestEditor routed event and shows whatever editor a handler higher in the tree put on the
 * event args. Content is set only while ItemPropertyDefinition and FilterOperator both have
 * values, and is cleared otherwise. Operator changes can be held back through a
 * SimpleFilterViewModel in the DataContext, while property definition changes always refresh.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.Data.DataFilter
{
    /// <summary>
    /// Represents a filter editor displayed in a filter cell.
    /// </summary>
    public class FilterEditor : ContentControl
    {
        /// <summary>
        /// Bubbles, so a handler on any ancestor can supply the editor.
        /// </summary>
        internal static readonly RoutedEvent RequestEditorEvent =
            EventManager.RegisterRoutedEvent("RequestEditor", RoutingStrategy.Bubble, typeof(RequestEditorEventHandler), typeof(FilterEditor));

        public static readonly DependencyProperty FilterOperatorProperty =
            DependencyProperty.Register("FilterOperator", typeof(FilterOperator?), typeof(FilterEditor), new PropertyMetadata(OnFilterOperatorPropertyChanged));

        public static readonly DependencyProperty ItemPropertyDefinitionProperty =
            DependencyProperty.Register("ItemPropertyDefinition", typeof(ItemPropertyDefinitionViewModel), typeof(FilterEditor), new PropertyMetadata(OnItemPropertyDefinitionPropertyChanged));

        private string cachedAutomationId;

        /// <summary>
        /// Gets or sets the filter operator that will be used by the filter.
        /// </summary>
        public FilterOperator? FilterOperator
        {
            get
            {
                return (FilterOperator?)this.GetValue(FilterOperatorProperty);
            }
            set
            {
                this.SetValue(FilterOperatorProperty, value);
            }
        }
        private static void OnFilterOperatorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var fe = (FilterEditor)d;

            // Skips the rebuild while the SimpleFilterViewModel in DataContext has
            // SuspendEditorCreatedEvent set; with any other DataContext it rebuilds.
            if (fe.ShouldRefreshFilterEditor())
            {
                fe.RefreshFilterEditor();
            }
        }

        /// <summary>
        /// Gets or sets the item property definition which represents the model that will be filtered.
        /// </summary>
        public ItemPropertyDefinitionViewModel ItemPropertyDefinition
        {
            get
            {
                return (ItemPropertyDefinitionViewModel)this.GetValue(ItemPropertyDefinitionProperty);
            }
            set
            {
                this.SetValue(ItemPropertyDefinitionProperty, value);
            }
        }
        private static void OnItemPropertyDefinitionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var fe = (FilterEditor)d;

            // Unlike an operator change, this always rebuilds, with no suspension check.
            fe.RefreshFilterEditor();
        }

        internal event RequestEditorEventHandler RequestEditor
        {
            add
            {
                this.AddHandler(RequestEditorEvent, value);
            }
            remove
            {
                this.RemoveHandler(RequestEditorEvent, value);
            }
        }

        private void RefreshFilterEditor()
        {
            if (this.ItemPropertyDefinition != null)
            {
                // Both values are needed; clearing either one clears Content below.
                if (this.FilterOperator.HasValue)
                {
                    // Each refresh asks for an editor again and replaces the previous Content with
                    // the answer.
                    FrameworkElement requestedEditor = this.RequestFilterEditor(this.ItemPropertyDefinition.ItemPropertyDefinition);
                    this.Content = requestedEditor;

                    return;
                }
            }

            this.Content = null;
        }

        private bool ShouldRefreshFilterEditor()
        {
            var vm = this.DataContext as SimpleFilterViewModel;

            // True when DataContext is not a SimpleFilterViewModel, so suspension applies only
            // through that view model.
            return vm == null || vm.SuspendEditorCreatedEvent == false;
        }

        private FrameworkElement RequestFilterEditor(ItemPropertyDefinition itemPropertyDefinition)
        {
            var args = new RequestEditorEventArgs(itemPropertyDefinition)
            {
                RoutedEvent = RequestEditorEvent
            };

            this.RaiseEvent(args);
            // Whatever a handler assigned to Editor; with no handler, the args' own value is used.
            return args.Editor;
        }


        /// <summary>
        /// Gets the cached value of the AutomationProperties.AutomationId. This value will be accessed on non-UI thread.
        /// </summary>
        internal string CachedAutomationId
        {
            get { return this.cachedAutomationId; }
            set { this.cachedAutomationId = value; }
        }

        /// <summary>
        /// Creates AutomationPeer (<see cref="System.Windows.Automation.Peers.AutomationPeer"/>) 
        /// for FilterEditor control.
        /// </summary>
        /// <returns>The automation peer for the FilterEditor.</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // Refreshed each time a peer is created, so CachedAutomationId follows the id current
            // at that moment.
            CachedAutomationId = AutomationProperties.GetAutomationId(this);
            return new FilterEditorAutomationPeer(this);
        }
    }
}
