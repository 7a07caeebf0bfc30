/*
 * Attached property that lets an InputBindingCollection be set on a UIElement, for example from a
 * style. It copies the bindings into the element's own InputBindings.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Telerik.BlackDragon.Client.UI
{
    public static class InputBindingsEx
    {
        public static readonly DependencyProperty InputBindingsProperty =
            DependencyProperty.RegisterAttached("InputBindings", typeof(InputBindingCollection), typeof(InputBindingsEx),
              new PropertyMetadata(OnInputBindingsPropertyChanged));

        public static InputBindingCollection GetInputBindings(DependencyObject obj)
        {
            return (InputBindingCollection)obj.GetValue(InputBindingsProperty);
        }

        public static void SetInputBindings(DependencyObject obj, InputBindingCollection value)
        {
            obj.SetValue(InputBindingsProperty, value);
        }

        private static void OnInputBindingsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var inputElement = d as UIElement;
            var newValue = e.NewValue as InputBindingCollection;

            if (newValue != null)
            {
                // Each binding is cloned, so one collection set through a shared style gives every
                // element its own copies.
                var newValues = from b in newValue.OfType<InputBinding>()
                                select b.Clone();

                // Bindings are only appended, so setting a new collection adds to what was added
                // before, and clearing the property removes nothing. The target must be a
                // UIElement, because inputElement is used without a null check.
                inputElement.InputBindings.AddRange(newValues.ToList());
            }
        }
    }
}
