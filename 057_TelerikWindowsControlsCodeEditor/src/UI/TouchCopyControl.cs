/*
 * A copy button shown near a touch selection. Its template must provide a Button named by the
 * button template part. Clicking runs CopyCommand when it can execute, then hides the control.
 * Visibility is driven by visual states in the Common group: the Visible popup state maps to
 * Visible, and any other state maps to Collapsed. Position is set through Canvas attached
 * properties, which take effect only inside a Canvas.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Telerik.Windows.Controls.CodeEditor.UI
{
    [TemplateVisualState( Name = TouchCopyControl.VisibleState, GroupName = "Common" )]
    [TemplatePart( Name = TouchCopyControl.ButtonTemplatePart )]
    [TemplateVisualState( Name = TouchCopyControl.CollapsedState, GroupName = "Common" )]
    public class TouchCopyControl : ControlBase
    {
        private const string VisibleState = "Visible";
        private const string CollapsedState = "Collapsed";
        private const string ButtonTemplatePart = "PART_Button";

        public static readonly DependencyProperty CopyCommandProperty = DependencyProperty.Register( "CopyCommand", typeof( ICommand ), typeof( TouchCopyControl ), new PropertyMetadata( null ) );

        /// <summary>
        /// Last state requested through SetState.
        /// </summary>
        private CodeEditorTouch.TouchSelectionPopupState currentState;
        private Button button;

        static TouchCopyControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata( typeof( TouchCopyControl ), new FrameworkPropertyMetadata( typeof( TouchCopyControl ) ) );
        }

        public TouchCopyControl()
        {
        }

        public ICommand CopyCommand
        {
            get
            {
                return ( ICommand )GetValue( CopyCommandProperty );
            }

            set
            {
                SetValue( CopyCommandProperty, value );
            }
        }

        /// <summary>
        /// Any state other than Visible goes to Collapsed. hasTransition controls whether the
        /// visual state change animates.
        /// </summary>
        internal void SetState( CodeEditorTouch.TouchSelectionPopupState state, bool hasTransition = true )
        {
            this.currentState = state;

            switch( this.currentState )
            {
                case CodeEditorTouch.TouchSelectionPopupState.Visible:
                    this.GoToState( VisibleState, hasTransition );
                    break;

                default:
                    this.GoToState( CollapsedState, hasTransition );
                    break;
            }
        }

        public void SetPosition( Point position )
        {
            Canvas.SetLeft( this, position.X );
            Canvas.SetTop( this, position.Y );
        }

        public void Show()
        {
            // Jumps to Collapsed without a transition first, so the Visible transition replays
            // even if the control is already shown.
            this.SetState( CodeEditorTouch.TouchSelectionPopupState.Collapsed, false );
            this.SetState( CodeEditorTouch.TouchSelectionPopupState.Visible );
        }

        public void Hide()
        {
            this.SetState( CodeEditorTouch.TouchSelectionPopupState.Collapsed );
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Subscribes to the template button and starts collapsed without animation, so the
            // control is hidden until Show is called.
            this.button = this.GetRequiredTemplateChild<Button>( TouchCopyControl.ButtonTemplatePart, true );
            this.button.Click += this.Button_Click;

            this.SetState( CodeEditorTouch.TouchSelectionPopupState.Collapsed, false );
        }

        private void GoToState( string state, bool hasTransition )
        {
            VisualStateManager.GoToState( this, state, hasTransition );
        }

        /// <summary>
        /// The command runs with a null parameter. Hide runs even when there is no command or it
        /// cannot execute.
        /// </summary>
        private void Button_Click( object sender, RoutedEventArgs e )
        {
            if( this.CopyCommand != null && this.CopyCommand.CanExecute( null ) )
            {
                this.CopyCommand.Execute( null );
            }

            this.Hide();
        }
    }
}
