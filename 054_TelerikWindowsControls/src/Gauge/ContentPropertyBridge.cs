/*
 * Pairs any Content object with a Foreground brush dependency property, white by default;
 * GraphicNumberPosition gives the Content, not the bridge itself, to its template selector.
 */
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Gauge
{
    public class ContentPropertyBridge : DependencyObject
    {
        public static readonly DependencyProperty ForegroundProperty = 
            DependencyProperty.Register("Foreground", typeof(Brush), typeof(ContentPropertyBridge), new PropertyMetadata(new SolidColorBrush(Colors.White)));

        public Brush Foreground
        {
            get { return (Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        public object Content { get; set; }
    }
}
