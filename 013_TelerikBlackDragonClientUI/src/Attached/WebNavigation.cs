/*
 * Attached properties let a WPF WebBrowser be driven by binding. Setting NavigationUrl navigates
 * the browser. The browser's own Navigating and Navigated events then write IsNavigating and the
 * final URL back, so a two-way binding follows both directions. ScriptObject is handed to the
 * browser as ObjectForScripting, reapplied on every Loaded and cleared on Unloaded. The change
 * callbacks cast the owner to WebBrowser, so these properties are meant for WebBrowser instances.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Telerik.BlackDragon.Client.UI.Attached
{
	public static class WebNavigation
	{
		public static readonly DependencyProperty IsNavigatingProperty;
		public static readonly DependencyProperty NavigationUrlProperty;
		public static readonly DependencyProperty ScriptObjectProperty;

		static WebNavigation()
		{
			// Binds two-way by default, so a view model bound to IsNavigating receives the flag
			// that the navigation handlers set.
			IsNavigatingProperty = DependencyProperty.RegisterAttached(
				"IsNavigating",
				typeof (bool),
				typeof (WebNavigation),
				new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

			NavigationUrlProperty = DependencyProperty.RegisterAttached(
				"NavigationUrl",
				typeof (string),
				typeof (WebNavigation),
				new PropertyMetadata(OnNavigationUrlChanged));

			ScriptObjectProperty = DependencyProperty.RegisterAttached(
				"ScriptObject",
				typeof (object),
				typeof (WebNavigation),
				new PropertyMetadata(OnScriptObjectChanged));
		}

		public static bool GetIsNavigating(DependencyObject owner)
		{
			return (bool) owner.GetValue(IsNavigatingProperty);
		}

		public static void SetIsNavigating(DependencyObject owner, bool value)
		{
			owner.SetValue(IsNavigatingProperty, value);
		}

		public static string GetNavigationUrl(DependencyObject owner)
		{
			return (string) owner.GetValue(NavigationUrlProperty);
		}

		public static void SetNavigationUrl(DependencyObject owner, string value)
		{
			owner.SetValue(NavigationUrlProperty, value);
		}

		public static object GetScriptObject(DependencyObject owner)
		{
			return owner.GetValue(ScriptObjectProperty);
		}

		public static void SetScriptObject(DependencyObject owner, object value)
		{
			owner.SetValue(ScriptObjectProperty, value);
		}

		private static void OnNavigationUrlChanged(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
		{
			var browser = (WebBrowser) sender;

			// Navigated writes the browser's AbsoluteUri back into NavigationUrl. When the new
			// value already equals Source, this returns early, so that write-back does not start a
			// second navigation.
			if (Equals(browser.Source, eventArgs.NewValue))
			{
				return;
			}

			// Handlers are removed before they are added, so when the old and new values are both
			// non-null they stay attached once. Setting null detaches them.
			if (eventArgs.OldValue != null)
			{
				browser.Navigating -= OnBrowserNavigating;
				browser.Navigated -= OnBrowserNavigated;
			}

			if (eventArgs.NewValue != null)
			{
				browser.Navigating += OnBrowserNavigating;
				browser.Navigated += OnBrowserNavigated;
			}

			var url = (string) eventArgs.NewValue;

			// A null or empty URL shows a blank page instead of passing no address to Navigate.
			if (string.IsNullOrEmpty(url))
			{
				browser.Navigate("about:blank");
			}
			else
			{
				browser.Navigate(url);
			}
		}

		private static void OnScriptObjectChanged(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
		{
			var browser = (WebBrowser) sender;

			// Uses the same remove-then-add pattern as NavigationUrl, so repeated changes never
			// stack Loaded or Unloaded handlers.
			if (eventArgs.OldValue != null)
			{
				browser.Loaded -= OnBrowserLoaded;
				browser.Unloaded -= OnBrowserUnloaded;
			}

			if (eventArgs.NewValue != null)
			{
				browser.Loaded += OnBrowserLoaded;
				browser.Unloaded += OnBrowserUnloaded;
			}

			browser.ObjectForScripting = eventArgs.NewValue;
		}

		private static void OnBrowserNavigating(object sender, NavigatingCancelEventArgs eventArgs)
		{
			var browser = (WebBrowser) sender;
			SetIsNavigating(browser, true);
		}

		private static void OnBrowserNavigated(object sender, NavigationEventArgs eventArgs)
		{
			var browser = (WebBrowser) sender;
			SetIsNavigating(browser, false);
			SetNavigationUrl(browser, eventArgs.Uri.AbsoluteUri);
		}

		private static void OnBrowserLoaded(object sender, RoutedEventArgs eventArg)
		{
			var browser = (WebBrowser) sender;
			// Reapplies the attached value when the browser loads again after Unloaded cleared it.
			browser.ObjectForScripting = GetScriptObject(browser);
		}

		private static void OnBrowserUnloaded(object sender, RoutedEventArgs eventArg)
		{
			var browser = (WebBrowser) sender;
			browser.ObjectForScripting = null;
		}
	}
}
