// Stands in for LaunchUriOrFileAction of the Expression Blend interactions library: opens Path with the
// shell's default handler.
namespace Microsoft.Expression.Interactivity.Core
{
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Interactivity;

    public class LaunchUriOrFileAction : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty PathProperty =
            DependencyProperty.Register("Path", typeof(string), typeof(LaunchUriOrFileAction));

        public string Path
        {
            get { return (string)this.GetValue(PathProperty); }
            set { this.SetValue(PathProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            if (this.AssociatedObject != null && !string.IsNullOrEmpty(this.Path))
            {
                Process.Start(this.Path);
            }
        }
    }
}
