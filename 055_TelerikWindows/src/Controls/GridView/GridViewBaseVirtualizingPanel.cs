using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Telerik.Windows.Controls;

namespace Telerik.Windows.Controls.GridView {
    /// <summary>
    /// Base for panels that lay out virtualized rows; derived panels subscribe to the container
    /// generator after loading.
    /// </summary>
    public abstract class GridViewBaseVirtualizingPanel : Panel {
        private BaseItemsControl itemsControl;

        internal abstract void SubscribeToGeneratorEvents();

        internal abstract void UnsubscribeFromGeneratorEvents();

        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewBaseVirtualizingPanel"/> class.
        /// </summary>
        protected GridViewBaseVirtualizingPanel() {
            // Generator events are hooked on the first load, when the owning items control can be
            // found in the visual tree.
            this.Loaded += this.OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e) {
            this.SubscribeToGeneratorEvents();
            // Unhooked after the first run so later loads do not subscribe again.
            this.Loaded -= this.OnLoaded;
        }

        /// <summary>
        /// Gets the container generator.
        /// </summary>
        /// <value>The container generator.</value>
        public IContainerGenerator ItemContainerGenerator {
            [DebuggerStepThrough]
            get {
                if (this.ItemsControl != null) {
                    return this.ItemsControl.ItemContainerGenerator;
                }
                return null;
            }
        }

        internal BaseItemsControl ItemsControl {
            [DebuggerStepThrough]
            get {
                // The owning items control is looked up once and cached; while none is found, the
                // search is repeated on each access.
                if (this.itemsControl == null) {
                    this.itemsControl = this.ParentOfType<BaseItemsControl>();
                }
                return this.itemsControl;
            }
        }

        /// <summary>
        /// When overridden in a derived class this method ensures that the Item with the given index is brought into view.
        /// </summary>
        protected internal virtual void BringIndexIntoView(int index) {
        }
    }
}
