/*
 * A content control that shows an IView's EditorElement; assigning View swaps the content through
 * a change callback.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.BlackDragon.Client.Documents;

namespace Telerik.BlackDragon.Client.UI
{
    public class ViewPresenter : ContentControl
    {
        public static readonly DependencyProperty ViewProperty = DependencyProperty.Register("View", typeof(IView), typeof(ViewPresenter), new PropertyMetadata(null, OnViewChanged));

        public IView View
        {
            get { return (IView)GetValue(ViewProperty); }
            set { SetValue(ViewProperty, value); }
        }

        private static void OnViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var presenter = (ViewPresenter)d;
            presenter.OnViewChanged();
        }

        private void OnViewChanged()
        {
            // A non-null view replaces Content with its EditorElement on every change.
            if (View != null)
            {
                Content = View.EditorElement;
            }
            else
            {
                // For a null view, a local Content is cleared back to its default and focus moves
                // to the presenter; when nothing was shown, neither step runs.
                if (Content != null)
                {
                    ClearValue(ContentProperty);
                    Focus();
                }
            }
        }
    }
}
