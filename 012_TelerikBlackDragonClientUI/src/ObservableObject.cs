/*
 * Wraps one value of type T in a FrameworkElement so it can serve as a binding target. Every
 * change of Value is re-raised as a PropertyChanged event named "Value".
 */
using System.ComponentModel;
using System.Windows;

namespace Telerik.BlackDragon.Client.UI
{
    public class ObservableObject<T> : FrameworkElement, INotifyPropertyChanged
    {
        public static readonly DependencyProperty ValueProperty;

        public event PropertyChangedEventHandler PropertyChanged;

        public T Value
        {
            get
            {
                return (T)this.GetValue(ValueProperty);
            }

            set
            {
                this.SetValue(ValueProperty, value);
            }
        }

        static ObservableObject()
        {
            // A static constructor runs once for each closed generic type, so
            // ObservableObject<int> and ObservableObject<string> each register their own Value
            // property under a distinct owner type.
            ValueProperty = DependencyProperty.Register("Value", typeof(T), typeof(ObservableObject<T>), new PropertyMetadata(ValueChangedCallback));
        }

        private static void ValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ObservableObject<T> observableObject = (ObservableObject<T>)d;

            // Copying the handler to a local keeps an unsubscription between the check and the
            // call from causing a null invocation.
            PropertyChangedEventHandler propertyChanged = observableObject.PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(observableObject, new PropertyChangedEventArgs("Value"));
            }
        }
    }
}
