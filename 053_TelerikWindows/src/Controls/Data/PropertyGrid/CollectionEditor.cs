/*
 * Provides a resizable editor that steps through a collection, with a header and an item template.
 * The static constructor runs once and registers class-wide bindings for the four editor commands.
 * Each CanExecute handler first asks the base navigator, then also requires that the control is
 * not read-only. Changing IsReadOnly makes WPF query those handlers again. OnApplyTemplate finds a
 * resize thumb and a root border in the template, and dragging the thumb changes the border's size
 * within its minimum width and height.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls;

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    /// <summary>
    /// Represents a <see cref="CollectionNavigatorBase"/> control, that has <see cref="ItemTemplate"/> and <see cref="Header"/> and can be resized.
    /// </summary>
    public class CollectionEditor : CollectionNavigatorBase, IThemable
    {
        /// <summary>
        /// Identifies the <see cref="IsReadOnly"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(CollectionEditor), new PropertyMetadata(OnIsReadOnlyPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="Header"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(CollectionEditor), new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="ResizeGripperVisibility"/> dependency property
        /// </summary>
        public static readonly DependencyProperty ResizeGripperVisibilityProperty =
            DependencyProperty.Register("ResizeGripperVisibility", typeof(Visibility), typeof(CollectionEditor), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Identifies the <see cref="ItemTemplate"/> dependency property
        /// </summary>
        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(CollectionEditor), new PropertyMetadata());

        /// <summary>
        /// Taken from the template part PART_RootBorder in OnApplyTemplate; OnDragDelta changes its
        /// Height and Width.
        /// </summary>
        private Border rootBorder;
        /// <summary>
        /// Taken from the template part PART_ResizeThumb; its DragDelta event calls OnDragDelta.
        /// </summary>
        private Thumb thumb;
        /// <summary>
        /// Set from AutomationProperties when the automation peer is created, and exposed through
        /// CachedAutomationId.
        /// </summary>
        private string cachedAutomationId;

        /// <summary>
        /// A class command binding applies to every CollectionEditor instance, so each command is
        /// registered only once, from the static constructor.
        /// </summary>
        private static void RegisterCommand(ICommand command, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute)
        {
            CommandManager.RegisterClassCommandBinding(typeof(CollectionEditor), new CommandBinding(command, executed, canExecute));
        }

        /// <summary>
        /// Pairs each editor command with its execute handler and with a CanExecute wrapper defined
        /// in this class.
        /// </summary>
        private static void RegisterCommands()
        {
            RegisterCommand(CollectionEditorCommands.MoveCurrentToNext, OnMoveCurrentToNext, CanMoveCurrentToNextExecute);
            RegisterCommand(CollectionEditorCommands.MoveCurrentToPrevious, OnMoveCurrentToPrevious, CanMoveCurrentToPreviousExecute);
            RegisterCommand(CollectionEditorCommands.AddNew, OnAddNew, CanAddNewExecute);
            RegisterCommand(CollectionEditorCommands.Delete, OnDelete, CanDeleteExecute);
        }

        /// <summary>
        /// The base navigator decides first, and the read-only flag can then only turn the result
        /// off. For example, if the base allows the delete but IsReadOnly is true, true &amp; !true
        /// gives false. A CollectionEditorPicker sender is checked through its own IsReadOnly, and
        /// any other sender keeps the base result.
        /// </summary>
        private static void CanDeleteExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            CollectionNavigatorBase.CanDeleteExecute(sender, e);

            CollectionEditor control = sender as CollectionEditor;
            CollectionEditorPicker picker = sender as CollectionEditorPicker;

            if (control != null)
            {
                e.CanExecute &= !control.IsReadOnly;
            }
            else if (picker != null)
            {
                e.CanExecute &= !picker.IsReadOnly;
            }
        }

        /// <summary>
        /// Works like CanDeleteExecute: the base decision for adding a new item, AND-ed with not
        /// read-only.
        /// </summary>
        private static void CanAddNewExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            CollectionNavigatorBase.CanAddNewExecute(sender, e);

            CollectionEditor control = sender as CollectionEditor;
            CollectionEditorPicker picker = sender as CollectionEditorPicker;

            if (control != null)
            {
                e.CanExecute &= !control.IsReadOnly;
            }
            else if (picker != null)
            {
                e.CanExecute &= !picker.IsReadOnly;
            }
        }

        /// <summary>
        /// Works like CanDeleteExecute: moving to the previous item is also blocked while the
        /// control is read-only.
        /// </summary>
        private static void CanMoveCurrentToPreviousExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            CollectionNavigatorBase.CanMoveCurrentToPreviousExecute(sender, e);

            CollectionEditor control = sender as CollectionEditor;
            CollectionEditorPicker picker = sender as CollectionEditorPicker;

            if (control != null)
            {
                e.CanExecute &= !control.IsReadOnly;
            }
            else if (picker != null)
            {
                e.CanExecute &= !picker.IsReadOnly;
            }
        }

        /// <summary>
        /// Works like CanDeleteExecute: moving to the next item is also blocked while the control
        /// is read-only.
        /// </summary>
        private static void CanMoveCurrentToNextExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            CollectionNavigatorBase.CanMoveCurrentToNextExecute(sender, e);

            CollectionEditor control = sender as CollectionEditor;
            CollectionEditorPicker picker = sender as CollectionEditorPicker;

            if (control != null)
            {
                e.CanExecute &= !control.IsReadOnly;
            }
            else if (picker != null)
            {
                e.CanExecute &= !picker.IsReadOnly;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CollectionEditor"/> class.
        /// </summary>
        public CollectionEditor()
        {
            TelerikLicense.Verify(this);
        }

        /// <summary>
        /// Runs once per AppDomain, before the first instance is created, so the command bindings
        /// and the default style key are in place for every editor.
        /// </summary>
        static CollectionEditor()
        {
            RegisterCommands();
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CollectionEditor), new FrameworkPropertyMetadata(typeof(CollectionEditor)));
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Marks the default style key with StyleManager after the base initialization has run,
            // so themes can pick the matching style.
            StyleManager.SetDefaultStyleKey(this, typeof(CollectionEditor));
        }

        public void ResetTheme()
        {
            // Works out the DefaultStyleKey again from whatever theme StyleManager now gives for
            // this control.
            this.SetDefaultStyleKey();
        }

        private void SetDefaultStyleKey()
        {
            Theme theme = StyleManager.GetTheme(this);
            // Builds a theme-specific key for CollectionEditor, so the style of the current theme
            // is used.
            this.DefaultStyleKey = ThemeResourceKey.GetDefaultStyleKey(theme, typeof(CollectionEditor));
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The thumb is optional; if the template has no PART_ResizeThumb, no drag handler is
            // attached and the editor cannot be resized by the user.
            this.thumb = this.GetTemplateChild("PART_ResizeThumb") as Thumb;
            if (this.thumb != null)
            {
                this.thumb.DragDelta += new DragDeltaEventHandler(this.OnDragDelta);
            }

            // OnDragDelta uses this border, so a template that has the thumb should also have
            // PART_RootBorder.
            this.rootBorder = this.GetTemplateChild("PART_RootBorder") as Border;
        }

        internal string CachedAutomationId
        {
            get { return this.cachedAutomationId; }
            set { this.cachedAutomationId = value; }
        }

        /// <summary>
        /// Returns class-specific <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> subclass to represent the <see cref="CollectionEditor"/>.
        /// </summary>
        /// <returns>
        /// The class-specific subclass of <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/>.
        /// </returns>
        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            // The automation id is read when the peer is created, so the peer sees the value that
            // was set at that moment.
            this.CachedAutomationId = AutomationProperties.GetAutomationId(this);
            return new CollectionEditorAutomationPeer(this);
        }

        /// <summary>
        /// Turning this on disables AddNew, Delete and both move commands through the CanExecute
        /// wrappers above.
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

        /// <summary>
        /// InvalidateRequerySuggested makes WPF re-run every CanExecute handler, so buttons bound
        /// to the commands update as soon as the flag flips, without waiting for other input.
        /// </summary>
        static void OnIsReadOnlyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CollectionEditor editor = d as CollectionEditor;
            if (editor != null)
            {
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Each axis is handled on its own, and a change is applied only if the new size stays at
        /// or above the border's minimum. For example, with Height 200 and MinHeight 150, a
        /// VerticalChange of -40 gives 160 and is applied, while -60 would give 140 and leaves that
        /// axis unchanged.
        /// </summary>
        public void OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            if (this.rootBorder.Height + e.VerticalChange >= this.rootBorder.MinHeight)
            {
                this.rootBorder.Height += e.VerticalChange;
            }

            if (this.rootBorder.Width + e.HorizontalChange >= this.rootBorder.MinWidth)
            {
                this.rootBorder.Width += e.HorizontalChange;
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
        /// Gets or sets the value that indicates whether the resize gripper is visible.
        /// </summary>
        public Visibility ResizeGripperVisibility
        {
            get
            {
                return (Visibility)this.GetValue(ResizeGripperVisibilityProperty);
            }
            set
            {
                // The template uses this value for the resize gripper, and the default is
                // Collapsed.
                this.SetValue(ResizeGripperVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the template that is used to present the <see cref="CollectionNavigatorBase.CurrentItem"/>.
        /// </summary>
        public DataTemplate ItemTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(ItemTemplateProperty);
            }
            set
            {
                // The template uses this to show the navigator's current item.
                this.SetValue(ItemTemplateProperty, value);
            }
        }
    }
}
