using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace Telerik.Windows.Controls.CodeEditor.UI.Interactivity
{
    /// <summary>
    /// Provides attached property that allows for attaching <see cref="RadCodeEditorBehavior"/> to <see cref="RadCodeEditor"/>.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Large and complex WPF type.")]
    public static class Interaction
    {
        /// <summary>
        /// Identifies the <c>Behavior</c> dependency property.
        /// </summary>
        /// <remarks>
        /// When the <see cref="BehaviorProperty"/> is changed, the <see cref="RadCodeEditorBehavior.Attach(RadCodeEditor)"/> or <see cref="RadCodeEditorBehavior.Detach()"/> method is called.
        /// </remarks>   
        public static readonly DependencyProperty BehaviorProperty =
            DependencyProperty.RegisterAttached(
                "Behavior",
                typeof(RadCodeEditorBehavior),
                typeof(Interaction),
                new PropertyMetadata(OnBehaviorChanged));

        /// <summary>
        /// Sets the <see cref="RadCodeEditorBehavior"/> to the specified <see cref="RadCodeEditor"/>.
        /// </summary>
        /// <param name="editor">The <see cref="RadCodeEditor"/> where the <see cref="RadCodeEditorBehavior"/> should be attached.</param>
        /// <param name="value">The <see cref="RadCodeEditorBehavior"/> to be attached.</param>
        public static void SetBehavior(RadCodeEditor editor, RadCodeEditorBehavior value)
        {
            if (editor != null)
            {
                // A null editor is ignored without an error, unlike GetBehavior, which needs a
                // non-null editor.
                editor.SetValue(BehaviorProperty, value);
            }
        }
      
        /// <summary>
        /// Gets the <see cref="RadCodeEditorBehavior"/> of the specified <see cref="RadCodeEditor"/>.
        /// </summary>
        /// <param name="editor">The <see cref="RadCodeEditor"/> instance.</param>
        /// <returns>The <see cref="RadCodeEditorBehavior"/> or <c>null</c> if there is no such behavior.</returns>
        public static RadCodeEditorBehavior GetBehavior(RadCodeEditor editor)
        {
            // This returns null when no behavior has been set on the editor.
            return (RadCodeEditorBehavior)editor.GetValue(BehaviorProperty);
        }

        /// <summary>
        /// Called when a new <see cref="RadCodeEditorBehavior"/> is attached to <paramref name="obj"/>.
        /// </summary>
        /// <param name="obj">The <see cref="DependencyObject"/> instance.</param>
        /// <param name="args">The new and old value of the changed property.</param>
        /// <exception cref="InvalidOperationException"><paramref name="obj"/> is not of type <see cref="RadCodeEditor"/>.</exception>
        /// <remarks>The value of <paramref name="args"/> can be <c>null</c> when no <see cref="RadCodeEditorBehavior"/> is attached to specified <see cref="RadCodeEditor"/>. </remarks>
        private static void OnBehaviorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // The attached property can be set on any DependencyObject, so the owner's type is
            // checked here and not at registration.
            RadCodeEditor editor = obj as RadCodeEditor;
            if (editor == null)
            {
                // This throws from inside the property change, after the value has already been
                // stored on the object.
                throw new InvalidOperationException("Instances of type CodeEditorBehavior can only be attached to objects of type RadCodeEditor.");
            }

            RadCodeEditorBehavior oldBehavior = (RadCodeEditorBehavior)args.OldValue;
            RadCodeEditorBehavior newBehavior = (RadCodeEditorBehavior)args.NewValue;

            // The old behavior is detached before the new one attaches, so the two are never
            // attached to the editor at the same time.
            if (oldBehavior != null)
            {
                oldBehavior.Detach();
            }

            if (newBehavior != null)
            {
                // Attach throws if this behavior instance is already hosted by another editor, so
                // one instance cannot be shared between editors.
                newBehavior.Attach(editor);
            }
        }
    }
}
