/*
 * A content control that sits inside a WPF Window and drives it. OnOpening finds the ancestor
 * Window, copies the startup location, binds the window's data context, title, icon, style and
 * resize mode to the dialog's own properties, and then raises Opening. Every close goes through
 * Close, which only raises Closed carrying a nullable result; no code here closes the hosting
 * Window itself. Escape closes with a null result, and setting DialogResult to true or false
 * closes with that value. The shared DragWindowCommand, when executed inside the dialog, drags the
 * window.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.Windows.Controls;

namespace Telerik.BlackDragon.Client.UI
{
    public class Dialog : System.Windows.Controls.ContentControl, IDialog
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(Dialog), new PropertyMetadata(null));

        public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(Dialog), new PropertyMetadata(null));

        public static readonly DependencyProperty SeparatorVisibilityProperty = DependencyProperty.Register("SeparatorVisibility", typeof(Visibility), typeof(Dialog), new PropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty FooterProperty = DependencyProperty.Register("Footer", typeof(object), typeof(Dialog), new PropertyMetadata(null));

        public static readonly DependencyProperty FooterTemplateProperty = DependencyProperty.Register("FooterTemplate", typeof(DataTemplate), typeof(Dialog), new PropertyMetadata(null));

        /// <summary>
        /// Defaults to CenterOwner; OnOpening copies it to the Window once instead of binding it.
        /// </summary>
        public static readonly DependencyProperty WindowStartupLocationProperty = DependencyProperty.Register("WindowStartupLocation", typeof(WindowStartupLocation), typeof(Dialog), new PropertyMetadata(WindowStartupLocation.CenterOwner));

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(Dialog));

        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(ImageSource), typeof(Dialog));

        /// <summary>
        /// Defaults to CanResize and reaches the Window through the binding set up in OnOpening.
        /// </summary>
        public static readonly DependencyProperty ResizeModeProperty = DependencyProperty.Register("ResizeMode", typeof(ResizeMode), typeof(Dialog), new PropertyMetadata(ResizeMode.CanResize));

        public static readonly DependencyProperty WindowStyleProperty = DependencyProperty.Register("WindowStyle", typeof(Style), typeof(Dialog));

        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register("IsBusy", typeof(bool), typeof(Dialog));

        public static readonly DependencyProperty BusyContentProperty = DependencyProperty.Register("BusyContent", typeof(object), typeof(Dialog));

        /// <summary>
        /// Setting a non-null DialogResult closes the dialog with that result; setting null does
        /// nothing.
        /// </summary>
        public static readonly DependencyProperty DialogResultProperty = DependencyProperty.Register("DialogResult", typeof(bool?), typeof(Dialog), new PropertyMetadata(new PropertyChangedCallback(OnDialogResultPropertyChanged)));

        /// <summary>
        /// Raised by OnOpening after the hosting window's properties are bound.
        /// </summary>
        public event EventHandler Opening;

        public event EventHandler<CancelEventArgs> Closing;

        /// <summary>
        /// Carries the result passed to Close: true or false from DialogResult, and null from
        /// Escape or the parameterless Close.
        /// </summary>
        public event EventHandler<EventArgs<bool?>> Closed;

        static Dialog()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Dialog), new FrameworkPropertyMetadata(typeof(Dialog)));
        }

        /// <summary>
        /// Binding the shared DragWindowCommand here lets any element inside the dialog that
        /// executes that command move the window, since the command routes up from that element to
        /// this binding.
        /// </summary>
        public Dialog()
        {
            this.CommandBindings.Add(new CommandBinding(RoutedCommands.DragWindowCommand, this.OnDragWindowCommandExecuted));
        }

        public object Header
        {
            get { return this.GetValue(HeaderProperty); }
            set { this.SetValue(HeaderProperty, value); }
        }

        public DataTemplate HeaderTemplate
        {
            get { return (DataTemplate)this.GetValue(HeaderTemplateProperty); }
            set { this.SetValue(HeaderTemplateProperty, value); }
        }

        public object Footer
        {
            get { return this.GetValue(FooterProperty); }
            set { this.SetValue(FooterProperty, value); }
        }

        public DataTemplate FooterTemplate
        {
            get { return (DataTemplate)this.GetValue(FooterTemplateProperty); }
            set { this.SetValue(FooterTemplateProperty, value); }
        }

        public Visibility SeparatorVisibility
        {
            get { return (Visibility)this.GetValue(SeparatorVisibilityProperty); }
            set { this.SetValue(SeparatorVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets or sets the startup location of the dialog.
        /// </summary>
        public WindowStartupLocation WindowStartupLocation
        {
            get { return (WindowStartupLocation)this.GetValue(WindowStartupLocationProperty); }
            set { this.SetValue(WindowStartupLocationProperty, value); }
        }

        /// <summary>
        /// Gets or sets the title of the dialog.
        /// </summary>
        public string Title
        {
            get { return (string)this.GetValue(TitleProperty); }
            set { this.SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the icon of the dialog.
        /// </summary>
        public ImageSource Icon
        {
            get { return (ImageSource)this.GetValue(IconProperty); }
            set { this.SetValue(IconProperty, value); }
        }

        /// <summary>
        /// Gets or sets the sizing method the dialog can use.
        /// </summary>
        public ResizeMode ResizeMode
        {
            get { return (ResizeMode)this.GetValue(ResizeModeProperty); }
            set { this.SetValue(ResizeModeProperty, value); }
        }

        /// <summary>
        /// Gets the style of window.
        /// </summary>
        public Style WindowStyle
        {
            get { return (Style)this.GetValue(WindowStyleProperty); }
            set { this.SetValue(WindowStyleProperty, value); }
        }

        /// <summary>
        /// Plain CLR property, not a dependency property, so it cannot be a binding target; nothing
        /// in this class reads it.
        /// </summary>
        public bool IsModal
        {
            get;
            set;
        }

        public bool IsBusy
        {
            get { return (bool)this.GetValue(IsBusyProperty); }
            set { this.SetValue(IsBusyProperty, value); }
        }

        public object BusyContent
        {
            get { return this.GetValue(BusyContentProperty); }
            set { this.SetValue(BusyContentProperty, value); }
        }

        public bool? DialogResult
        {
            get { return (bool?)this.GetValue(DialogResultProperty); }
            set { this.SetValue(DialogResultProperty, value); }
        }

        /// <summary>
        /// Defaults to the runtime type's full name, so each subclass gets its own ID and all
        /// instances of one class share it.
        /// </summary>
        public virtual string ID
        {
            get { return this.GetType().FullName; }
        }

        /// <summary>
        /// Requires the dialog to be inside a Window. Window.DragMove throws unless the left mouse
        /// button is down, so this belongs on a mouse-down path such as the drag command.
        /// </summary>
        public void DragMove()
        {
            var window = this.ParentOfType<Window>();
            window.DragMove();
        }

        /// <summary>
        /// Must run once the dialog is already inside its Window. Binding comes before raising
        /// Opening, so handlers see the window already set up.
        /// </summary>
        public virtual void OnOpening(EventArgs args)
        {
            var window = this.ParentOfType<Window>();

            this.BindProperties(window);

            this.RaiseOpening(args);
        }

        private void BindProperties(Window window)
        {
            // Copied, not bound, so later changes to the dialog's value are not passed to this
            // window.
            window.WindowStartupLocation = this.WindowStartupLocation;
            // The bindings use the dialog as Source, so the window keeps following later changes.
            // Parts of the window outside the dialog bind against the same data as the dialog
            // content.
            window.SetBinding(Window.DataContextProperty, new Binding("DataContext") { Source = this });
            window.SetBinding(Window.TitleProperty, new Binding("Title") { Source = this });
            window.SetBinding(Window.IconProperty, new Binding("Icon") { Source = this });
            window.SetBinding(Window.StyleProperty, new Binding("WindowStyle") { Source = this });
            window.SetBinding(Window.ResizeModeProperty, new Binding("ResizeMode") { Source = this });
        }

        /// <summary>
        /// Handlers can set Cancel on eventArgs. Nothing here reads it, so the caller that passes
        /// the args in decides what a cancel means.
        /// </summary>
        public virtual void OnClosing(CancelEventArgs eventArgs)
        {
            EventHelper.RaiseEvent<CancelEventArgs>(this, this.Closing, eventArgs);
        }

        /// <summary>
        /// Virtual hook between Close and the Closed event; an override that does not call base
        /// suppresses Closed.
        /// </summary>
        public virtual void OnClosed(EventArgs<bool?> args)
        {
            this.RaiseClosed(args);
        }

        /// <summary>
        /// Escape closes with a null result and is marked handled so it stops bubbling; other keys
        /// go to the base handling.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                e.Handled = true;

                this.Close(null);

                return;
            }

            base.OnKeyDown(e);
        }

        private void RaiseOpening(EventArgs args)
        {
            // Copying the delegate first means a handler removed between the check and the call
            // cannot leave a null to invoke.
            var opening = this.Opening;

            if (opening != null)
            {
                opening(this, args);
            }
        }

        public void Close()
        {
            this.Close(null);
        }

        /// <summary>
        /// Passes through OnClosed, so a subclass that overrides it sees every close, whichever
        /// path triggered it.
        /// </summary>
        public void Close(bool? result)
        {
            this.OnClosed(new EventArgs<bool?>(result));
        }

        /// <summary>
        /// The callback runs only when the value actually changes. If DialogResult is already true,
        /// setting true again neither fires it nor closes the dialog a second time.
        /// </summary>
        private static void OnDialogResultPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Closes with the DialogResult value that triggered it.
            var dialog = d as Dialog;
            if (dialog.DialogResult.HasValue)
            {
                // We only want to close the dialog if the dialog result is something
                dialog.Close(dialog.DialogResult);
            }
        }

        private void RaiseClosed(EventArgs<bool?> args)
        {
            var closed = this.Closed;

            if (closed != null)
            {
                closed(this, args);
            }
        }

        /// <summary>
        /// Marked handled so the command stops at this dialog instead of reaching an outer binding.
        /// </summary>
        private void OnDragWindowCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            this.DragMove();
        }

        /// <summary>
        /// Explicit IDialog implementation that forwards to FrameworkElement.DataContext. Setting
        /// it through the interface also updates the Window through the binding made in OnOpening.
        /// </summary>
        object IDialog.DataContext
        {
            get
            {
                return this.DataContext;
            }
            set
            {
                this.DataContext = value;
            }
        }
    }
}
