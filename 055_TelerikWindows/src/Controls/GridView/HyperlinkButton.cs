namespace Telerik.Windows.Controls.GridView
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Security.Permissions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Interop;
    using System.Windows.Navigation;

    /// <summary>
    /// Represents a control that displays as a hyperlink and raises a Click event when it is pressed.
    /// </summary>
    public class HyperlinkButton : TextBlock
    {
        /// <summary>
        /// Identifies the <see cref="HyperlinkButton.TargetName"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TargetNameProperty = DependencyProperty.Register("TargetName", typeof(string), typeof(HyperlinkButton), new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Identifies the <see cref="HyperlinkButton.NavigateUri"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty NavigateUriProperty = DependencyProperty.Register("NavigateUri", typeof(Uri), typeof(HyperlinkButton), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="HyperlinkButton.Content"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(HyperlinkButton), new PropertyMetadata(null));

        private readonly Hyperlink hyperlink;

        #region ctor

        static HyperlinkButton()
        {
            // handledEventsToo is true, so the handler runs even after another handler marked the
            // event handled; the Handled check inside then skips the launch.
            EventManager.RegisterClassHandler(typeof(HyperlinkButton), Hyperlink.RequestNavigateEvent, new RequestNavigateEventHandler(HyperlinkButton.OnRequestNavigate), true);
        }

        private static void OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Process launch is skipped when browser hosted and for relative URIs, leaving such
            // navigation to other handlers.
            if (BrowserInteropHelper.IsBrowserHosted == false && e.Uri != null)
            {
                if (e.Uri.IsAbsoluteUri == true && !e.Handled)
                {
                    try
                    {
                        // Opens the absolute URI with the shell's default handler for its scheme.
                        Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                        e.Handled = true;
                    }
                        // Swallow the exception since the event could have already been Handled
                    catch (Win32Exception)
                    {
                    }
                }
            }
        }

        internal HyperlinkButton()
        {
            hyperlink = new Hyperlink();
            // The hyperlink mirrors this control's state through bindings, so setting properties
            // on the button drives the inner Hyperlink.
            hyperlink.SetBinding(ContentElement.IsEnabledProperty, new Binding("IsEnabled") { Source = this });
            hyperlink.SetBinding(Hyperlink.TargetNameProperty, new Binding("TargetName") { Source = this });
            hyperlink.SetBinding(Hyperlink.NavigateUriProperty, new Binding("NavigateUri") { Source = this });

            var container = new InlineUIContainer();
            var presenter = new ContentPresenter();
            presenter.SetBinding(ContentPresenter.ContentProperty, new Binding("Content") { Source = this });

            // A ContentPresenter inside an InlineUIContainer lets Content be any object or
            // element, not only text.
            this.Inlines.Add(hyperlink);
            hyperlink.Inlines.Add(container);
            container.Child = presenter;

            if (!HyperlinkButton.IsPermissionGranted())
            {
                // Hyperlink navigation requries full permissions.  Disable the hyperlink if we don't have sufficient permissions.
                this.IsEnabled = false;
            }
        }

        private static bool IsPermissionGranted()
        {
            try
            {
                // Demanding all-windows UI permission tells full trust apart from partial trust;
                // any exception counts as denied.
                UIPermission p = new UIPermission(UIPermissionWindow.AllWindows);
                p.Demand();
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the name of the target window or frame for the <see cref="HyperlinkButton"/> navigation.
        /// </summary>
        /// <value>The target name.</value>
        public string TargetName
        {
            get
            {
                return (string)this.GetValue(TargetNameProperty);
            }
            set
            {
                this.SetValue(TargetNameProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the URI to navigate to when the hyperlink is clicked.
        /// </summary>
        public Uri NavigateUri
        {
            get
            {
                return (Uri)this.GetValue(NavigateUriProperty);
            }
            set
            {
                this.SetValue(NavigateUriProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets content of this control.
        /// </summary>
        public object Content
        {
            get
            {
                return this.GetValue(ContentProperty);
            }
            set
            {
                this.SetValue(ContentProperty, value);
            }
        }
        #endregion
    }
}
