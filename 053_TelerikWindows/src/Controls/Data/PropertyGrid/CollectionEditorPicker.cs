using System;
using System.Collections;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Telerik.Windows.Automation.Peers;

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    /// <summary>
    /// Represents a control, that has a dropdown stile presentation with the possibility to navigate through the items with the help of <see cref="CollectionNavigatorBase"/>.
    /// </summary>
    public class CollectionEditorPicker : Control, IThemable
    {
        /// <summary>
        /// Identifies the <see cref="Source"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(IEnumerable), typeof(CollectionEditorPicker), new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="Header"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(CollectionEditorPicker), new PropertyMetadata());
        /// <summary>
        /// This is set from the template in OnApplyTemplate and stays null until then or when the
        /// part is absent.
        /// </summary>
        private CollectionEditor collectionEditor;

        /// <summary>
        /// Identifies the <see cref="IsReadOnly"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(CollectionEditorPicker), new PropertyMetadata(OnIsReadOnlyPropertyChanged));

        private string cachedAutomationId;
        /// <summary>
        /// Initializes a new instance of the <see cref="CollectionEditorPicker"/> class.
        /// </summary>
        public CollectionEditorPicker()
        {
            TelerikLicense.Verify(this);
        }

        static CollectionEditorPicker()
        {
            // Not registering commands here is fine, because the CollectionEditor class bindings
            // already check for picker senders.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CollectionEditorPicker), new FrameworkPropertyMetadata(typeof(CollectionEditorPicker)));
        }

        public void ResetTheme()
        {
            this.SetDefaultStyleKey();
        }

        private void SetDefaultStyleKey()
        {
            Theme theme = StyleManager.GetTheme(this);
            this.DefaultStyleKey = ThemeResourceKey.GetDefaultStyleKey(theme, typeof(CollectionEditorPicker));
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // The StyleManager default key is set after base initialization so that theming
            // resolves against this type.
            StyleManager.SetDefaultStyleKey(this, typeof(CollectionEditorPicker));
        }

        /// <summary>
        /// Gets or sets the data source of the control. The supported sources are <see cref="IEnumerable"/> and <see cref="IEnumerator"/>.
        /// </summary>
        public IEnumerable Source
        {
            get
            {
                return (IEnumerable)this.GetValue(SourceProperty);
            }
            set
            {
                this.SetValue(SourceProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the header of the control.
        /// </summary>
        public object Header
        {
            get
            {
                return this.GetValue(HeaderProperty);
            }
            set
            {
                this.SetValue(HeaderProperty, value);
            }
        }

        /// <summary>
        /// Gets the inner <see cref="CollectionEditor"/> control.
        /// </summary>
        public CollectionEditor CollectionEditor
        {
            get { return this.collectionEditor; }
            private set { this.collectionEditor = value; }
        }

        /// <summary>
        /// Gets or sets the value indicating wheter the control can be edited or it is in 'Read-Only' mode.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return (bool)GetValue(IsReadOnlyProperty);
            }
            set
            {
                SetValue(IsReadOnlyProperty, value);
            }
        }

        static void OnIsReadOnlyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CollectionEditorPicker picker = d as CollectionEditorPicker;
            if (picker != null)
            {
                // The CanExecute handlers read the picker's IsReadOnly directly, so a change has
                // to trigger a re-query.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A template without PART_CollectionEditor leaves CollectionEditor null.
            this.CollectionEditor = this.GetTemplateChild("PART_CollectionEditor") as CollectionEditor;
        }

        internal string CachedAutomationId
        {
            get { return this.cachedAutomationId; }
            set { this.cachedAutomationId = value; }
        }

        /// <summary>
        /// Returns class-specific <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> subclass to represent the <see cref="CollectionEditorPicker"/>.
        /// </summary>
        /// <returns>
        /// The class-specific subclass of <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/>.
        /// </returns>
        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            // The AutomationId is cached when the peer is created, so later changes are not
            // reflected here.
            this.CachedAutomationId = AutomationProperties.GetAutomationId(this);
            return new CollectionEditorPickerAutomationPeer(this);
        }
    }
}
