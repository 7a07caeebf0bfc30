/*
 * A templated touch-selection marker whose default style is keyed to its type, positioned through
 * Canvas Left and Top.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.CodeEditor.UI
{
    public class TouchSelectionMarker : Control
    {
        static TouchSelectionMarker()
        {
            DefaultStyleKeyProperty.OverrideMetadata( typeof( TouchSelectionMarker ), new FrameworkPropertyMetadata( typeof( TouchSelectionMarker ) ) );
        }

        public TouchSelectionMarker()
        {
        }

        public void SetPosition( Point position )
        {
            Canvas.SetLeft( this, position.X );
            Canvas.SetTop( this, position.Y );
        }
    }
}
